using System.Collections.Generic;
using System.Threading.Tasks;
using SciR.Models;
using Xamarin.Forms;

namespace SciR.Views
{
    /// <summary>
    /// The flyout: MenuPage on the side, the selected menu item's page in the detail.
    /// </summary>
    public class MainPage : FlyoutPage
    {
        private static MeasurePage connect;

        // Each menu item keeps its page once created.
        private readonly Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();

        public MainPage()
        {
            Flyout = new MenuPage();
            Detail = new NavigationPage(new LoginPage());
            MenuPages.Add((int)MenuItemType.Login, (NavigationPage)Detail);
        }

        /// <summary>
        /// The measure page that ConnectPage pushes once a device is linked; one for the whole app.
        /// </summary>
        public static MeasurePage Connect => connect ?? (connect = new MeasurePage());

        public Task NavigateFromMenu(int id)
        {
            if (!MenuPages.ContainsKey(id))
            {
                switch (id)
                {
                    case (int)MenuItemType.Login:
                        MenuPages.Add(id, new NavigationPage(new LoginPage()));
                        break;
                    case (int)MenuItemType.Measure:
                        MenuPages.Add(id, new NavigationPage(new ConnectPage()));
                        break;
                    case (int)MenuItemType.Historic:
                        MenuPages.Add(id, new NavigationPage(new HistoryPage()));
                        break;
                    case (int)MenuItemType.Browse:
                        MenuPages.Add(id, new NavigationPage(new ApplicationsPage()));
                        break;
                }
            }

            var newPage = MenuPages[id];
            if (Detail != newPage)
                Detail = newPage;
            IsPresented = false;
            return Task.CompletedTask;
        }
    }
}
