/*
 * UI tests that drive the app's login flow through its view models on the main thread, using a
 * shared AppFixture. app.OnMain runs code on the main thread, app.Until polls for a condition, and
 * alerts are intercepted through MessagingCenter and answered so that awaiting code continues. The
 * tests share state across runs: the static signed-in customer, DependencyService stores,
 * migration flags in shared preferences and database files in MyDocuments. For that reason each
 * test signs out first, restores the flags and files it changed, and Dispose returns to the Login
 * page. Later tests cover the one-time move from the old LiteDB store on restart, and browsing,
 * syncing and opening application models.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using LiteDB;
using SciR.Classes;
using SciR.Models;
using SciR.Resources;
using SciR.SecStorage;
using SciR.Services;
using SciR.SharedPreferences;
using SciR.SqliteDatabase.LocalDatasource;
using SciR.ViewModels;
using SciR.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// Sign-in against the API stand-in and Azurite, cached sign-in with the one-time LiteDB move, logout, and the applications pages.
[Collection("App")]
public class SignInTests : IDisposable
{
    /// <summary>
    /// The shared app fixture; all tests in the "App" collection use the same running app, so state
    /// left by one test is seen by the next.
    /// </summary>
    readonly AppFixture app;

    public SignInTests(AppFixture app) { this.app = app; }

    // Leaves the app on its start page (Login) for the other tests of the shared app.
    public void Dispose() => app.OnMain(() => Root.NavigateFromMenu((int)MenuItemType.Login));

    static IApplicationLocalDatasource Apps => DependencyService.Get<IApplicationLocalDatasource>();

    /// <summary>
    /// Names are sorted so comparisons do not depend on the store's order.
    /// </summary>
    static async Task<string[]> StoredApps() => (await Apps.GetAllAsListAsync()).Select(a => a.Name).OrderBy(n => n).ToArray();

    static MainPage Root => (MainPage)Application.Current.MainPage;

    /// <summary>
    /// Wraps the action in a delegate that returns 0, so it runs through app.OnMain and its result
    /// is discarded.
    /// </summary>
    void Do(Action action) => app.OnMain(() => { action(); return 0; });

    // The Login menu page and its view model, signed out first when a sign-in is left from another test.
    async Task<(Page page, LoginViewModel vm)> LoginPage()
    {
        // Navigates through the menu so the detail page is the menu's Login page, whose view model
        // the tests then drive.
        await app.OnMain(() => Root.NavigateFromMenu((int)MenuItemType.Login));
        var page = app.OnMain(() => ((NavigationPage)Root.Detail).RootPage);
        var vm = (LoginViewModel)page.BindingContext;
        // A sign-in left over from another test would make the form hidden, so it is logged out
        // first.
        if (app.OnMain(() => vm.UserLogged)) await LogOut(vm);
        return (page, vm);
    }

    async Task LogOut(LoginViewModel vm)
    {
        Do(() => vm.LogoutCommand.Execute(null));
        // Logout is complete only when the local application store has been emptied.
        Assert.True(await app.Until(() => Apps.GetAllAsListAsync().Result.Count == 0), "the application store was not emptied");
    }

    // Types login and password, taps LOG IN and waits until the attempt is over (signed in or alerted, no dialog left); gives the alert.
    async Task<string> SignIn(LoginViewModel vm, string user, string pass)
    {
        string alert = null;
        // Catches the alert the app raises, records its message and answers it with false, so the
        // awaiting code resumes without a visible dialog.
        MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (_, a) => { alert = a.Message; a.SetResult(false); });
        try
        {
            Do(() => { vm.Customer = user; vm.Pass = pass; vm.LogInWebCommand.Execute(null); });
            // An attempt counts as over only when it has either signed in or alerted and the modal
            // loading dialog has closed.
            Assert.True(await app.Until(() => (vm.UserLogged || alert != null) && Root.Navigation.ModalStack.Count == 0), "the sign-in did not end");
            return alert;
        }
        finally { MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert"); }
    }

    // App.readyApps as the applications page shows it.
    async Task<string[]> ReadyApps()
    {
        // A fresh view model loads the items the applications page would show. Its IsBusy flag
        // marks when loading ends.
        var apps = new ApplicationsPageViewModel();
        await apps.ExecuteLoadItemsCommand();
        Assert.True(await app.Until(() => !apps.IsBusy));
        return app.OnMain(() => apps.Items.Select(a => a.Name).OrderBy(n => n).ToArray());
    }

    [Fact]
    public async Task DemoLoginShowsTheWelcomeAndStoresTheApplicationsOfAzuriteAndTheApi()
    {
        var (page, vm) = await LoginPage();
        // What the page binds to changes on the main thread only.
        var offMain = new List<string>();
        // Records any property change raised off the Android main looper, since bindings expect
        // changes on that thread.
        PropertyChangedEventHandler changed = (s, e) => { if (!Looper.MainLooper.IsCurrentThread) offMain.Add(e.PropertyName); };
        vm.PropertyChanged += changed;
        try { Assert.Null(await SignIn(vm, "demo", "demo123")); }
        finally { vm.PropertyChanged -= changed; }
        Assert.Empty(offMain);
        Assert.Equal(ScirResources.welcomeText + "Ana Souza!", app.OnMain(() => page.Title));
        Assert.False(vm.LogInFormVisible);
        Assert.Equal(new[] { "Ana Souza", "Demo Farms", "Field 7" }, new[] { vm.UserName, vm.UserCompany, vm.UserSite });
        // ActualDate is text. Parsing it and comparing against now checks that it reflects the
        // moment of sign-in.
        Assert.True(DateTime.Now - DateTime.Parse(vm.ActualDate) < TimeSpan.FromMinutes(1));
        // The applications from both sources end up in the local store and in the applications
        // page list.
        Assert.Equal(new[] { "Milho", "SOJA" }, await StoredApps());
        Assert.Equal(new[] { "Milho", "SOJA" }, await ReadyApps());
        Assert.Equal("demo", (await DependencyService.Get<CostumerSecStor>().GetUserCacheAsync())?.LogIn);
    }

    [Fact]
    public async Task WrongPasswordOrEmptyFieldsAlertLoginFailedAndStayLoggedOut()
    {
        var (page, vm) = await LoginPage();
        // A wrong password and empty fields must both give the same failure alert and leave the
        // page signed out.
        foreach (var (user, pass) in new[] { ("demo", "wrong"), ("", "") })
        {
            Assert.Equal(ScirResources.loginFailedText, await SignIn(vm, user, pass));
            Assert.False(vm.UserLogged);
            Assert.True(vm.LogInFormVisible);
            Assert.Equal(ScirResources.loginText, app.OnMain(() => page.Title));
            // The static signed-in customer must stay null after a failed attempt.
            Assert.Null(TableStorageService.loggedInCustomer);
        }

        // A sign-in that fails on the way (an unreadable old sample store) alerts too and closes its loading dialog.
        var store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Demo Farms-demo-database.db");
        var flags = DependencyService.Get<DbMigrationSharedPreferences>();
        // 9000 'x' characters are not a readable database. Clearing the samples flag makes sign-in
        // try to move this file and fail partway.
        File.WriteAllText(store, new string('x', 9000));
        flags.SetSamplesMigrated(false);
        try
        {
            Assert.Equal(ScirResources.loginFailedText, await SignIn(vm, "demo", "demo123"));
            Assert.False(vm.UserLogged);
        }
        finally { File.Delete(store); flags.SetSamplesMigrated(true); TableStorageService.loggedInCustomer = null; }
    }

    [Fact]
    public async Task LogoutBringsBackTheFormAndEmptiesTheCachesAndTheApplicationStore()
    {
        var (page, vm) = await LoginPage();
        Assert.Null(await SignIn(vm, "demo", "demo123"));
        await LogOut(vm);
        Assert.True(vm.LogInFormVisible);
        Assert.False(vm.UserLogged);
        Assert.Equal(ScirResources.loginText, app.OnMain(() => page.Title));
        Assert.Null(TableStorageService.loggedInCustomer);
        Assert.Null(await DependencyService.Get<CostumerSecStor>().GetUserCacheAsync());
        Assert.Empty(await ReadyApps());
    }

    [Fact]
    public async Task RestartSignsInFromTheCacheAndMovesTheOldLiteDbStoreOnce()
    {
        await LoginPage();
        // A real customer entity from the service seeds the old cache, so the cached sign-in can
        // succeed.
        var customer = await new TableStorageService().GetUser("demo", "demo123");
        var samples = DependencyService.Get<ISampleLocalDatasource>();
        // Samples are emptied first so the moved sample is the only one found afterwards.
        foreach (var s in await samples.GetAllAsListAsync()) await samples.DeleteAsync(s);
        // The old app's store: the cached customer and an application in SciR.db, a sample in the customer's own file.
        var docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        using (var db = new LiteDatabase(Path.Combine(docs, "SciR.db")))
        {
            db.GetCollection<TableStorageService.CustomerEntity>("customerCache").Insert(customer);
            db.GetCollection<UniversalApplication>("applications").Insert(new UniversalApplication { Id = Guid.NewGuid(), Name = "TRIGO", Models = new List<UniversalModel> { new UniversalModel { ApplicationName = "Trigo", ParameterName = "Gluten", Scans = 7 } } });
        }
        using (var db = new LiteDatabase(Path.Combine(docs, "Demo Farms-demo-database.db")))
            db.GetCollection<SampleData>("samples").Insert(new SampleData { Name = "Trigo 1", Signal = { 0.5 } });
        var flags = DependencyService.Get<DbMigrationSharedPreferences>();
        // With all three flags cleared, the next start must move the login cache, the applications
        // and the samples.
        flags.SetUserLoginCacheMigrated(false); flags.SetApplicationsMigrated(false); flags.SetSamplesMigrated(false);

        // Each restart makes the Login page afresh, as MainPage does at the start.
        // A listener of the static change event hears the cached sign-in.
        async Task<LoginViewModel> Restart()
        {
            // Clearing the static customer makes the restart sign in from the cache rather than
            // reuse the earlier session.
            TableStorageService.loggedInCustomer = null;
            string heard = null;
            PropertyChangedEventHandler listener = (s, e) => heard = e.PropertyName;
            LoginViewModel.StaticPropertyChanged += listener;
            try
            {
                // Building a new LoginPage is what starts the cached sign-in; nothing is typed.
                var vm = app.OnMain(() => (LoginViewModel)new LoginPage().BindingContext);
                Assert.True(await app.Until(() => vm.UserLogged && vm.UserName == "Ana Souza"), "not signed in without typing");
                Assert.Equal("UserLogged", heard);
                return vm;
            }
            finally { LoginViewModel.StaticPropertyChanged -= listener; }
        }
        await Restart();
        // After the first restart all three migration flags must be set.
        Assert.True(flags.GetUserLoginCacheMigrated() && flags.GetApplicationsMigrated() && flags.GetSamplesMigrated());
        Assert.Equal("demo123", (await DependencyService.Get<CostumerSecStor>().GetUserCacheAsync())?.Password);
        // A second restart must not move the data again: the application and the sample each still
        // appear exactly once.
        var second = await Restart();
        Assert.Equal(new[] { "TRIGO" }, await ReadyApps());
        Assert.Equal(new[] { "TRIGO" }, await StoredApps());
        var moved = await samples.GetAllAsListAsync();
        Assert.Equal(new[] { "Trigo 1" }, moved.Select(s => s.Name));
        Assert.Equal(new[] { 0.5 }, moved[0].Signal);

        // Logout must also empty the old LiteDB cache and application collections. The file and
        // samples are then removed for later tests.
        await LogOut(second);
        Assert.Empty(LiteDBHelper.GetCustomerOfflineCacheData());
        Assert.Empty(LiteDBHelper.GetUniversalApplications());
        File.Delete(Path.Combine(docs, "Demo Farms-demo-database.db"));
        foreach (var s in await samples.GetAllAsListAsync()) await samples.DeleteAsync(s);
    }

    [Fact]
    public async Task ApplicationsPageListsSyncsAndOpensModelsAndTheirDetail()
    {
        var (_, login) = await LoginPage();
        Assert.Null(await SignIn(login, "demo", "demo123"));
        // Signed in, the test switches to the Browse menu page.
        await app.OnMain(() => Root.NavigateFromMenu((int)MenuItemType.Browse));
        var nav = app.OnMain(() => (NavigationPage)Root.Detail);
        // Pops to the root in case an earlier run left model pages on the stack.
        await app.OnMain(() => nav.PopToRootAsync());
        var vm = (ApplicationsPageViewModel)app.OnMain(() => nav.RootPage.BindingContext);
        string[] Names() => vm.Items.Select(a => a.Name).OrderBy(n => n).ToArray();
        // The failure message lists the names actually shown.
        Assert.True(await app.Until(() => Names().SequenceEqual(new[] { "Milho", "SOJA" })), string.Join(",", app.OnMain(Names)));

        // Item ids from before SYNC are kept so the test can tell re-downloaded items from the old
        // ones.
        var before = app.OnMain(() => vm.Items.Select(a => a.Id).ToList());
        Do(() => ((IMenuItemController)nav.RootPage.ToolbarItems.Single(t => t.Text == "SYNC")).Activate());
        // SYNC must keep the same names but replace every item, so no id from before may remain.
        Assert.True(await app.Until(() => Names().SequenceEqual(new[] { "Milho", "SOJA" }) && !vm.Items.Any(a => before.Contains(a.Id))), "SYNC did not download the applications again");

        // Selects a row of the current page's list by application name or, on the models page, by
        // model parameter name. Selection is what navigates to the next page.
        void Select(string name) => Do(() =>
        {
            var list = nav.CurrentPage.FindByName<ListView>("ItemsListView");
            list.SelectedItem = list.ItemsSource.Cast<object>().First(i => (i as UniversalApplication)?.Name == name || (i as UniversalModel)?.ParameterName == name);
        });
        Select("SOJA");
        Assert.True(await app.Until(() => nav.CurrentPage is ParameterModelsPage));
        var models = (ParameterModelsPageViewModel)app.OnMain(() => nav.CurrentPage.BindingContext);
        Assert.Equal(new[] { "PROTEINA", "UMIDADE" }, models.Items.Select(m => m.ApplicationName).OrderBy(n => n));
        // Models are matched by ParameterName here, while the list assertion above reads
        // ApplicationName.
        Select("Umidade");
        Assert.True(await app.Until(() => nav.CurrentPage is ParameterModelDetailPage));
        var detail = (ContentPage)app.OnMain(() => nav.CurrentPage);
        var lines = ((ParameterModelDetailPageViewModel)detail.BindingContext).Descriptions.Select(d => d.descriptionText);
        Assert.Equal(new[] { "PLS, 5 factors", "R2 0.94, RMSEP 0.7 %", "Reference data: EMBRAPA", "Range 8.5 - 16.0 %", "Mean 11.9 %", "Scans: 240" }, lines);
        // The EMBRAPA line shows the partner logo instead of the app's.
        Assert.Equal(new[] { false, true }, app.OnMain(() => ((StackLayout)detail.Content).Children.OfType<Image>().Select(i => i.IsVisible).ToArray()));
        // Returns the Browse stack to its root so other tests start from the applications list.
        await app.OnMain(() => nav.PopToRootAsync());
    }
}
