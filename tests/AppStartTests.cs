/*
 * Both tests run against the one app that AppFixture starts for the "App" collection, so every
 * read of Forms pages goes through OnMain on the main looper thread. The menu test ends by
 * selecting Login, which leaves the app on its start page. The scan test clears SCIR_CAMERA_IMAGE
 * in a finally block, so later tests find no camera image.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using SciR.Classes.Service;
using SciR.Models;
using SciR.Views;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using ZXing;

// The start: MainActivity -> Forms -> App -> MainPage with its flyout menu; and the QR scan service it registers.
[Collection("App")]
public class AppStartTests
{
    readonly AppFixture app;

    public AppStartTests(AppFixture app) { this.app = app; }

    [Fact]
    public async Task MenuItemsOpenTheirPages()
    {
        // Each lookup is its own OnMain call, and the values it returns are then used from the
        // test thread.
        var root = app.OnMain(() => (MainPage)Application.Current.MainPage);
        var menu = app.OnMain(() => root.Flyout.FindByName<ListView>("ListViewMenu"));
        var items = app.OnMain(() => menu.ItemsSource.Cast<HomeMenuItem>().ToList());
        // The menu order fixes the indexes used below: 0 Login, 1 Measure, 2 Historic, 3 Browse.
        Assert.Equal(new[] { MenuItemType.Login, MenuItemType.Measure, MenuItemType.Historic, MenuItemType.Browse }, items.Select(i => i.Id));
        Page Shown() => ((NavigationPage)root.Detail).CurrentPage;
        Assert.IsType<LoginPage>(app.OnMain(Shown));

        // Each pair is a menu index and the page it must show. Login comes last, so the shared app
        // is left on its start page for the next test.
        foreach (var (index, page) in new[] { (1, typeof(ConnectPage)), (2, typeof(HistoryPage)), (3, typeof(ApplicationsPage)), (0, typeof(LoginPage)) })
        {
            app.OnMain(() => menu.SelectedItem = items[index]);
            // Selecting an item only starts the navigation, so the test polls with Until instead
            // of checking at once. The message names the menu item that failed.
            Assert.True(await app.Until(() => Shown().GetType() == page), $"{items[index].Id} did not open {page.Name}");
        }
    }

    [Fact]
    public async Task QrScanGivesTheCameraImagesTextAndEmptyWhenCancelled()
    {
        // This is the scanner implementation that the app registered with DependencyService during
        // startup.
        var scanner = DependencyService.Get<IQrCodeScanningService>();
        var image = Path.Combine(app.Home, "qr.png");
        // The writer's pixels are copied unchanged into a Bgra8888 bitmap and saved as a PNG. The
        // camera side of the scanner then decodes that file as its image.
        var qr = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = { Width = 200, Height = 200 } }.Write("SCIR-LOT-42");
        using (var bitmap = new SKBitmap(new SKImageInfo(qr.Width, qr.Height, SKColorType.Bgra8888)))
        using (var file = File.Create(image))
        {
            Marshal.Copy(qr.Pixels, 0, bitmap.GetPixels(), qr.Pixels.Length);
            bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
        }
        try
        {
            // The scanner's camera reads this variable on each scan. A path gives that image, and
            // no value counts as a cancelled scan, which the service must report as an empty
            // string.
            Environment.SetEnvironmentVariable("SCIR_CAMERA_IMAGE", image);
            Assert.Equal("SCIR-LOT-42", await scanner.ScanAsync());
            Environment.SetEnvironmentVariable("SCIR_CAMERA_IMAGE", null);
            Assert.Equal("", await scanner.ScanAsync());
        }
        finally { Environment.SetEnvironmentVariable("SCIR_CAMERA_IMAGE", null); }
    }
}
