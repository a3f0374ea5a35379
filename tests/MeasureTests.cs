/*
 * The tests share the app's Bluetooth link, so each starts linked whether or not an earlier test
 * left a link. LinkAsync keeps an existing link and goes through the picker only when none is
 * Ready. Dispose returns to Login after every test. Link state, view-model fields and page
 * positions are all read on the main thread through OnMain or Until.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SciR;
using SciR.Models;
using SciR.ViewModels;
using SciR.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// Measure: the device picker (ConnectPage) links the simulated "NIR" peripheral, MeasurePage reads it, unlink drops it.
[Collection("App")]
public class MeasureTests : IDisposable
{
    readonly AppFixture app;

    public MeasureTests(AppFixture app) { this.app = app; }

    // Leaves the app on its start page (Login) for the other tests of the shared app.
    public void Dispose() => app.OnMain(() => ((MainPage)Application.Current.MainPage).NavigateFromMenu((int)MenuItemType.Login));

    /// <summary>
    /// OnMain needs a function with a result, so the action is wrapped and returns 0, which is
    /// discarded.
    /// </summary>
    void Do(Action action) => app.OnMain(() => { action(); return 0; });

    /// <summary>
    /// GetPeripheralStatus reads the app's link state. It is only called through OnMain or Until,
    /// so it runs on the main thread.
    /// </summary>
    bool Linked() => ((App)Application.Current).GetPeripheralStatus();

    // Measure in the menu, then the picker's "NIR" row, as the user does; a link left by another test is kept.
    async Task<(NavigationPage nav, ConnectPage picker, ConnectViewModel vm)> LinkAsync()
    {
        var root = app.OnMain(() => (MainPage)Application.Current.MainPage);
        // OnMain returns the navigation task created on the main thread. The test thread then
        // awaits that task.
        await app.OnMain(() => root.NavigateFromMenu((int)MenuItemType.Measure));
        var nav = app.OnMain(() => (NavigationPage)root.Detail);
        var picker = app.OnMain(() => (ConnectPage)nav.RootPage);
        var vm = (ConnectViewModel)picker.BindingContext;
        if (!app.OnMain(Linked))
        {
            // The picker is popped back to its root first, so its row is selected on the picker
            // itself and not beneath a page an earlier test left open.
            await app.OnMain(() => nav.PopToRootAsync());
            Assert.True(await app.Until(() => vm.DiscoveredPeripherals.Any(p => p.Name.Contains("NIR"))), "the picker lists no NIR peripheral");
            // Selecting the row starts the link. Until then waits for the app's status to report
            // it Ready.
            Do(() => picker.FindByName<ListView>("lvPeripherals").SelectedItem = vm.DiscoveredPeripherals.First(p => p.Name.Contains("NIR")));
            Assert.True(await app.Until(Linked), "the link did not reach Ready");
        }
        return (nav, picker, vm);
    }

    [Fact]
    public async Task PickerLinksTheNirPeripheralAndOpensMeasurePage()
    {
        var (nav, _, vm) = await LinkAsync();
        Assert.Contains("NIR", vm.ConnectedPeripheral);
        // After linking, the picker pushes the page held in MainPage.Connect, which is the measure
        // page.
        Assert.True(await app.Until(() => nav.CurrentPage == MainPage.Connect), "MeasurePage did not open");
    }

    [Fact]
    public async Task ReadListsTheDevicesPropertiesAndWithoutLinkSaysSo()
    {
        await LinkAsync();
        var measure = MainPage.Connect;
        var mvm = (MeasureViewModel)measure.BindingContext;
        // Children[1] is the properties tab. Its single toolbar item is what Read activates.
        var properties = app.OnMain(() => measure.Children[1]);
        void Read() => Do(() => ((IMenuItemController)properties.ToolbarItems.Single()).Activate());
        Read();
        Assert.True(await app.Until(() => mvm.MessagesConsole.Contains("S/N: M1-0000002")), "no serial number listed");
        Assert.Contains("Firmware: 1.9.0", mvm.MessagesConsole);
        // The board temperature of 24.6875 appears with two decimals, as 24.69.
        Assert.Contains("Board °C: 24.69", mvm.MessagesConsole);
        Assert.Contains("M1-0000002", app.OnMain(() => properties.Title));

        Do(() => measure.FindByName<Button>("btnUnlink").SendClicked());   // the devices tab's unlink
        // Unlinking must both drop the link and empty ConnectedPeripheral.
        Assert.True(await app.Until(() => !Linked() && mvm.ConnectedPeripheral == ""));
        string alert = null;
        // Forms delivers DisplayAlert through MessagingCenter under "Xamarin.SendAlert". Answering
        // with SetResult(false) lets the awaiting alert call return, as tapping its button would.
        MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (_, a) => { alert = a.Message; a.SetResult(false); });
        Read();
        Assert.True(await app.Until(() => alert == "Não Conectado" && properties.Title == "Não Conectado"), "no not-linked message after reading without a device");
        MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert");
    }

    [Fact]
    public async Task UnlinkDisconnectsClearsTheListAndScansAgain()
    {
        var (nav, picker, vm) = await LinkAsync();
        // Single asserts that exactly one peripheral is listed while linked. The other test needs
        // that object to compare against.
        var before = vm.DiscoveredPeripherals.Single();
        Do(() => picker.FindByName<Button>("btnUnlink").SendClicked());
        Assert.True(await app.Until(() => !Linked() && vm.ConnectedPeripheral == "" && nav.CurrentPage == picker));
        // The restarted scan reports the peripheral afresh into the emptied list.
        Assert.True(await app.Until(() => vm.DiscoveredPeripherals.Count == 1 && vm.DiscoveredPeripherals[0] != before), "the scan did not restart");
    }
}
