// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: hosts the Forms Application and tells its pages when they show.
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        List<Page> shown = new List<Page>();

        protected void LoadApplication(Application application)
        {
            application.SendStart();
            // The renderers would send Appearing/Disappearing as pages come and go on screen; here the page tree is checked instead.
            Device.StartTimer(System.TimeSpan.FromMilliseconds(100), () => { UpdateShownPages(application); return true; });
            UpdateShownPages(application);
        }

        void UpdateShownPages(Application application)
        {
            var pages = new List<Page>();
            for (Page page = application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application.MainPage; page != null;)
            {
                pages.Add(page);
                if (page is FlyoutPage flyout) { pages.Add(flyout.Flyout); page = flyout.Detail; }
                else page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            foreach (var page in shown.Except(pages)) page.SendDisappearing();
            // A shown page has its renderer, so its alerts go out (until then Forms holds them back).
            foreach (var page in pages) { page.IsPlatformEnabled = true; page.SendAppearing(); }
            shown = pages;
        }
    }
}
