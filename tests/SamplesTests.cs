/*
 * The tests run the shared app against the sample store registered with DependencyService. Each
 * test first replaces the store's contents with Reset, so nothing left by another test affects it.
 * Pages are reached through the flyout menu on the main thread, and HistoryViewModel is also
 * created and called directly. WithActivities answers Android's part: it records every started
 * Intent and, for a create-document request, makes the file and returns its URI as the activity
 * result. The last test reads and writes a real Azure table through the demo account.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.Azure.Cosmos.Table;
using OfficeOpenXml;
using SciR.Classes;
using SciR.Models;
using SciR.Resources;
using SciR.Services;
using SciR.SqliteDatabase;
using SciR.SqliteDatabase.LocalDatasource;
using SciR.ViewModels;
using SciR.Views;
using ScirEngine;
using Xamarin.Forms;
using Xunit;

// Samples: history, sample detail with its PDF report, XLSX export, database backup and cloud sync.
[Collection("App")]
public class SamplesTests
{
    readonly AppFixture app;
    /// <summary>
    /// xUnit creates a new instance of this class for each test, so each test sees only the intents
    /// it started itself.
    /// </summary>
    readonly List<Intent> started = new List<Intent>();

    public SamplesTests(AppFixture app) { this.app = app; }

    static ISampleLocalDatasource Store => DependencyService.Get<ISampleLocalDatasource>();

    /// <summary>
    /// The day feeds several fields, and it must be 1 to 9 to give a two-digit day. Day 2, for
    /// example, gives the date 02/07/2024, Signal { 0.41, 0.2 }, and Umidade 62 because the day is
    /// even. Odd days give Amido instead.
    /// </summary>
    static SampleData Sample(string name, int day) => new SampleData
    {
        Name = name, DateTime = $"0{day}/07/2024 10:00:00", UserName = "Ana Souza", UserSite = "Field 7", Type = "Milho", SerialNumber = "M1-00042",
        Temperature = 25.5, geoLocation = "-29.68, -53.80", Wavelenght = { 908.1, 914.3 }, Signal = { 0.41, day / 10.0 },
        PredictedValues = { new PredictedValues { ParameterName = day % 2 == 0 ? "Umidade" : "Amido", Value = 60 + day } }
    };

    static async Task Reset(params SampleData[] samples)
    {
        // Every stored sample is deleted before the new ones are saved. With no arguments, Reset
        // just empties the store.
        foreach (var s in await Store.GetAllAsListAsync()) await Store.DeleteAsync(s);
        await Store.SaveManyAsync(samples.ToList());
    }

    // Opens the "Database" menu item afresh, so its page appears and loads the store.
    async Task<NavigationPage> OpenHistory()
    {
        var root = app.OnMain(() => (MainPage)Xamarin.Forms.Application.Current.MainPage);
        await app.OnMain(() => root.NavigateFromMenu((int)MenuItemType.Login));
        // The delay is longer than the 100 ms page check in FormsAppCompatActivity. The check
        // therefore sees Login and sends Disappearing to History, and History gets a fresh
        // Appearing when it is opened again.
        await Task.Delay(300);
        await app.OnMain(() => root.NavigateFromMenu((int)MenuItemType.Historic));
        var nav = app.OnMain(() => (NavigationPage)root.Detail);
        // Popping to the root shows the list page, not a sample detail page left open by an
        // earlier test.
        await app.OnMain(() => nav.PopToRootAsync());
        return nav;
    }

    static ListView List(NavigationPage nav) => nav.RootPage.FindByName<ListView>("ItemsListView");

    /// <summary>
    /// An empty store shows a single row named "&lt;Database Empty&gt;", which the first test
    /// expects.
    /// </summary>
    static string Rows(NavigationPage nav) => string.Join(",", List(nav).ItemsSource.Cast<SampleData>().Select(s => s.Name));

    /// <summary>
    /// This walks the logical tree depth first and collects the text of every Label it finds.
    /// </summary>
    static IEnumerable<string> Labels(Element e) => (e is Label l ? new[] { l.Text } : new string[0]).Concat(e.LogicalChildren.SelectMany(Labels));

    // The location of the XLSX export for a given minute, built as the export builds it.
    string XlsxPath(DateTime t) => Path.Combine(app.Home, "Documents", "Dados_Analisados", ExportReports.ReplaceWhitespace($"MicroNIR{t.Day}-{t:MMM}-{t.Year}{t.Hour}-{t.Minute}.xlsx", ""));

    // Plays Android's part for started activities: records them and answers the document picker with a Download file.
    async Task WithActivities(Func<Task> body)
    {
        Action<Activity, Intent, int> onStart = (activity, intent, code) =>
        {
            started.Add(intent);
            if (intent.Action != Intent.ActionCreateDocument) return;
            // The file is named by the title the app asks for, and it is placed in the Download
            // folder under HOME.
            var path = Path.Combine(app.Home, "Download", intent.GetStringExtra(Intent.ExtraTitle));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The empty file is created and its handle closed at once, so the app can open and
            // write it.
            File.Create(path).Dispose();
            // The result is posted to the main looper instead of being delivered at once. The app
            // therefore gets it after its start-activity call has returned, as it would on
            // Android.
            new Handler(Looper.MainLooper).Post(() => activity.DispatchActivityResult(code, Result.Ok, new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(path)))));
        };
        // The hook is removed in the finally block, so later tests do not record intents into this
        // list or answer pickers.
        Activity.ActivityStarted += onStart;
        try { await body(); }
        finally { Activity.ActivityStarted -= onStart; }
    }

    [Fact]
    public async Task HistoryListsNewestFirstOrDatabaseEmpty()
    {
        await Reset();
        var nav = await OpenHistory();
        // The failure message shows the rows that were actually listed.
        Assert.True(await app.Until(() => Rows(nav) == "<Database Empty>"), Rows(nav));
        await Reset(Sample("Milho 1", 1), Sample("Milho 2", 2), Sample("Milho 3", 3));
        await OpenHistory();
        // Newest first means day 3, then day 2, then day 1.
        Assert.True(await app.Until(() => Rows(nav) == "Milho 3,Milho 2,Milho 1"), Rows(nav));
    }

    [Fact]
    public async Task SampleDetailShowsTheSampleAndSharesItsPdfReport()
    {
        var sample = Sample("Milho 2", 2);
        // The six-line comment is there so the final check can confirm that the parameters bar is
        // drawn below all of it.
        sample.Comment = "lote 7\nsilo 2\nsafra 24\numidade alta\nsecador 3\nfim";
        await Reset(sample);
        var nav = await OpenHistory();
        Assert.True(await app.Until(() => Rows(nav) == "Milho 2"));
        // Selecting the only row opens its detail page.
        app.OnMain(() => List(nav).SelectedItem = List(nav).ItemsSource.Cast<object>().First());
        Assert.True(await app.Until(() => nav.CurrentPage is SampleDetailPage));
        var detail = app.OnMain(() => nav.CurrentPage);
        // The parameter list's cells are built from its templates, so their labels are collected
        // from TemplatedItems as well as from the page's own logical tree.
        var texts = app.OnMain(() => Labels(detail).Concat(((ITemplatedItemsView<Cell>)detail.FindByName<ListView>("ItemsListView")).TemplatedItems.Cast<ViewCell>().SelectMany(c => Labels(c.View))).ToList());
        // The value 62 is 60 plus the day, 2.
        foreach (var shown in new[] { "Ana Souza", "Milho 2", "02/07/2024 10:00:00", "-29.68, -53.80", 25.5.ToString(), "M1-00042", "Milho", "Umidade", "62" })
            Assert.Contains(shown, texts);
        Assert.Equal("Milho 2", app.OnMain(() => detail.Title));

        // The signed-in customer is a static field that the PDF header uses. It is replaced for
        // this report and restored in the finally block.
        var signedIn = TableStorageService.loggedInCustomer;
        TableStorageService.loggedInCustomer = new TableStorageService.CustomerEntity { Name = "Ana Souza", Email = "ana@demo-farms.example", Company = "Demo Farms", Site = "Field 7" };
        var pdf = Path.Combine(app.Home, "Output.pdf");
        try
        {
            // The command runs on the main thread, and WithActivities records the view intent it
            // starts for the finished PDF.
            await WithActivities(() => Task.FromResult(app.OnMain(() => { ((SampleDetailViewModel)detail.BindingContext).ExportPDFCommand.Execute(null); return 0; })));
        }
        finally { TableStorageService.loggedInCustomer = signedIn; await app.OnMain(() => nav.PopAsync()); }
        Assert.Contains(started, i => i.Action == Intent.ActionView && i.Data.Path == pdf && i.Type == "application/pdf");
        using var doc = UglyToad.PdfPig.PdfDocument.Open(pdf);
        var text = string.Join("\n", doc.GetPages().Select(p => p.Text));
        foreach (var line in new[] { "User: Ana Souza", "E-mail: ana@demo-farms.example", "Company: Demo Farms", "Site: Field 7", "SAMPLE INFO", "Sample name: Milho 2",
                                     "Date: 02/07/2024 10:00:00", "Serial: M1-00042", "Application/Type: Milho", "PREDICTED PARAMETERS", "Umidade: 62" })
            Assert.Contains(line, text);
        // The PREDICTED PARAMETERS bar comes below the whole comment.
        var words = doc.GetPage(1).GetWords().ToList();
        // PDF coordinates grow upward from the bottom of the page. A top edge lower than the
        // bottom of "fim" therefore means the bar sits wholly below the comment.
        Assert.True(words.Single(w => w.Text == "PREDICTED").BoundingBox.Top < words.Single(w => w.Text == "fim").BoundingBox.Bottom);
    }

    [Fact]
    public async Task ExportXlsxWritesOneRowPerSampleWithSignalAndParameterColumns()
    {
        await Reset(Sample("Milho 1", 1), Sample("Milho 2", 2));
        var before = DateTime.Now;
        // The export is called directly on a new view model, with no page involved.
        await new HistoryViewModel().ExportXlsx();
        // The file name includes the minute, so an export that crosses a minute boundary is named
        // after either time. Both candidates are checked.
        var file = new[] { XlsxPath(before), XlsxPath(DateTime.Now) }.First(File.Exists);
        using var xlsx = new ExcelPackage(new FileInfo(file));
        var sheet = xlsx.Workbook.Worksheets["SCIR"];
        // Column 1 is the ID, 4 the name, 8 the serial number, 12 and 13 the wavelengths 908.1 and
        // 914.3, and 137 and 138 the parameter names.
        Assert.Equal(new object[] { "ID", "Sample Name", "S/N", 908.1, 914.3, "Amido", "Umidade" }, new[] { 1, 4, 8, 12, 13, 137, 138 }.Select(c => sheet.Cells[1, c].Value));
        // Milho 1 has the signals 0.41 and 0.1 and Amido 61. It has no Umidade, so that cell is
        // empty.
        Assert.Equal(new object[] { "Milho 1", 0.41, 0.1, 61.0, null }, new[] { 4, 12, 13, 137, 138 }.Select(c => sheet.Cells[2, c].Value));
        Assert.Equal(new object[] { "Milho 2", 0.2, null, 62.0 }, new[] { 4, 13, 137, 138 }.Select(c => sheet.Cells[3, c].Value));
        // An empty name in row 4 shows that the sheet has exactly one row for each of the two
        // samples.
        Assert.Null(sheet.Cells[4, 4].Value);
    }

    [Fact]
    public async Task FailedExportDoesNotStopTheHistoryFromLoading()
    {
        await Reset(Sample("Milho 1", 1));
        var history = new HistoryViewModel();
        var now = DateTime.Now;
        // A folder where the workbook should go makes its save fail.
        foreach (var t in new[] { now, now.AddMinutes(1) }) { File.Delete(XlsxPath(t)); Directory.CreateDirectory(XlsxPath(t)); }
        try { await history.ExportXlsx(); }
        finally { foreach (var t in new[] { now, now.AddMinutes(1) }) Directory.Delete(XlsxPath(t)); }
        // Loading after the failed export must still fill Items from the store.
        await history.ExecuteLoadItemsCommand();
        Assert.True(await app.Until(() => history.Items.Count == 1 && history.Items[0].Name == "Milho 1"));
    }

    [Fact]
    public async Task BackupCopiesTheDatabaseToTheChosenDownloadFile()
    {
        await Reset(Sample("Milho 1", 1));
        var nav = await OpenHistory();
        // This is the file the picker receives, named by the title the app requests.
        var backup = Path.Combine(app.Home, "Download", "ispectral_banco_de_dados.db3");
        var db = DependencyService.Get<DbContext>().DbPath;
        await WithActivities(async () =>
        {
            app.OnMain(() => { ((IMenuItemController)nav.RootPage.ToolbarItems.First(t => t.Text == "Backup")).Activate(); return 0; });
            // Until keeps polling until the copy exists and matches the database file byte for
            // byte, which also waits out a partly written copy.
            Assert.True(await app.Until(() => File.Exists(backup) && File.ReadAllBytes(backup).SequenceEqual(File.ReadAllBytes(db))));
        });
    }

    [Fact]
    public async Task CloudSyncUploadsTheSamplesToReadingsAndRemovesThemLocally()
    {
        // The demo credentials must resolve to a customer, because the table's connection string
        // comes from that customer's license.
        var customer = await new TableStorageService().GetUser("demo", "demo123");
        Assert.NotNull(customer);
        var signedIn = TableStorageService.loggedInCustomer;
        TableStorageService.loggedInCustomer = customer;
        try
        {
            // The second sample has no name, to check what name the cloud row is given.
            await Reset(Sample("Milho #1", 1), Sample(null, 5));
            var root = app.OnMain(() => (MainPage)Xamarin.Forms.Application.Current.MainPage);
            await app.OnMain(() => root.NavigateFromMenu((int)MenuItemType.Login));
            var login = app.OnMain(() => (LoginViewModel)((NavigationPage)root.Detail).RootPage.BindingContext);
            app.OnMain(() => { login.SyncCommand.Execute(null); return 0; });
            // Sync reports success with a modal page whose only content is a Label with the
            // sync-complete text.
            Assert.True(await app.Until(() => root.Navigation.ModalStack.Any(p => ((p as ContentPage)?.Content as Label)?.Text == ScirResources.syncCompleteText)));
            Assert.Empty(await Store.GetAllAsListAsync());
            // The completion modal closes by itself, and the test waits for the modal stack to
            // empty.
            Assert.True(await app.Until(() => root.Navigation.ModalStack.Count == 0));
        }
        finally { TableStorageService.loggedInCustomer = signedIn; }

        // The customer's license decrypts to the storage connection string used to read the
        // "readings" table.
        var readings = CloudStorageAccount.Parse(new Aes256().Decrip(customer.License)).CreateCloudTableClient().GetTableReference("readings");
        // Both rows are read from the same partition. Retrieve gives null for a missing row, so a
        // missing row fails the assertion through the null-conditional access.
        DynamicTableEntity Row(string rowKey) => (DynamicTableEntity)readings.Execute(TableOperation.Retrieve("Demo Farms Field 7 demo", rowKey)).Result;
        // '#' is not allowed in keys and is left out of them.
        Assert.Equal("Milho #1", Row("Milho Milho 1 01072024 100000")?.Properties["Name"].StringValue);
        // A sample with no name is stored with the Name "SampleName" followed by its date. Its row
        // key holds the date's digits twice, once from that name and once from the date itself.
        Assert.Equal("SampleName 05/07/2024 10:00:00", Row("Milho SampleName 05072024 100000 05072024 100000")?.Properties["Name"].StringValue);
    }
}
