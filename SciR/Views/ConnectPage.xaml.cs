/*
 * Code-behind for a page listing Bluetooth peripherals: the view model scans only while the page
 * is visible, picking a row links that peripheral and swaps this page for MainPage.Connect, and
 * the unlink button leaves the page before unlinking.
 */
using SciR.ViewModels;
using System;
using ZALRONEX.Spectrometer.OnSiteW.Bluetooth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SciR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectPage : ContentPage
    {
        public ConnectPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model is cast with "as", so a BindingContext that is not a ConnectViewModel
        /// fails here with a null reference.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as ConnectViewModel).EnablePeripheralScan(true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as ConnectViewModel).EnablePeripheralScan(false);
        }

        async void lvPeripherals_ItemSelected(object sender, EventArgs e)
        {
            try
            {
                var peripheral = lvPeripherals.SelectedItem as IBlePeripheral;
                if (peripheral != null)
                {
                    // Cleared so the same row can be picked again when the user comes back.
                    lvPeripherals.SelectedItem = null;
                    (BindingContext as ConnectViewModel).LinkPeripheral(peripheral);
                    // Popping first makes MainPage.Connect replace this page rather than stack
                    // above it.
                    await Navigation.PopAsync();
                    await Navigation.PushAsync(MainPage.Connect);
                }
            }
            catch (Exception ex)
            {
                // Errors in async void handlers have no caller to reach, so they are reported
                // here.
                App.TrackException(ex);
            }
        }

        async void btnUnlink_Clicked(object sender, EventArgs e)
        {
            try
            {
                var vm = (BindingContext as ConnectViewModel);
                await Navigation.PopAsync();
                // Unlinking runs only after the pop has finished.
                vm.UnlinkPeripheral();
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }
    }
}
