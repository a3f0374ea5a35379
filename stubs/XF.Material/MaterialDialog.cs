// Stand-in for XF.Material.Forms.UI.Dialogs.MaterialDialog: loading dialogs and snackbars as modal pages with the message.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace XF.Material.Forms.UI.Dialogs
{
    public interface IMaterialModalPage
    {
        Task DismissAsync();
    }

    public class MaterialDialog
    {
        public static MaterialDialog Instance { get; } = new MaterialDialog();

        public async Task<IMaterialModalPage> LoadingDialogAsync(string message)
        {
            var page = new MaterialModalPage(message);
            await page.ShowAsync();
            return page;
        }

        /// <summary>
        /// The snackbar is a whole modal page held for msDuration, where XF.Material shows a short
        /// bar at the bottom of the screen.
        /// </summary>
        public async Task SnackbarAsync(string message, int msDuration)
        {
            var page = new MaterialModalPage(message);
            await page.ShowAsync();
            await Task.Delay(msDuration);
            await page.DismissAsync();
        }
    }

    class MaterialModalPage : ContentPage, IMaterialModalPage
    {
        INavigation navigation;

        public MaterialModalPage(string message) { Content = new Label { Text = message }; }

        public Task ShowAsync() => Device.InvokeOnMainThreadAsync(() =>
        {
            navigation = Material.Application.MainPage.Navigation;
            return navigation.PushModalAsync(this);
        });

        public Task DismissAsync() => Device.InvokeOnMainThreadAsync(() => navigation.PopModalAsync());
    }
}
