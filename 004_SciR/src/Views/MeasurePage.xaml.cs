using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SciR.Views.General;
using SciR.ViewModels;
using SciR.Controls;

using ScannerServiceClient.Models;
using ZALRONEX.Spectrometer.OnSiteW.Bluetooth;
using ScannerServiceClient;
using Syncfusion.SfRangeSlider.XForms;
using MicroNIR;
using Syncfusion.SfChart.XForms;
using SkiaSharp;

namespace SciR.Views
{
	[DesignTimeVisible(true)]
	public partial class MeasurePage : TabbedPage
	{
		public MeasurePage()
		{
            InitializeComponent();            
        }

		protected override void OnAppearing()
		{
			try
			{
                base.OnAppearing();
                // BindingContext is cast with "as", so a missing or different view model yields
                // null and the next line throws into the catch below.
                var vm = BindingContext as MeasureViewModel;
                vm.CheckSamplesIdMigrationCommand.Execute(null);
                vm.LoadScanConfigs();

                // The refresh is queued back onto the main thread, so OnAppearing returns before
                // the applications list is rebuilt.
                Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread( async () =>
                     {
                         vm.RefreshApplications();
                     });
                });
            }
			catch (Exception ex)
			{
				// Errors are reported and swallowed, so the page still shows.
				App.TrackException(ex);
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

        private void lvPeripherals_ItemSelected(object sender, EventArgs e)
        {
            try
            {
                var selectedPeripheral = lvPeripherals.SelectedItem as IBlePeripheral;
                // Selecting nothing, or an item that is not an IBlePeripheral, does nothing.
                if (selectedPeripheral != null)
                {
                    var vm = BindingContext as MeasureViewModel;
                    // A selection made while a connection attempt is running is ignored, not
                    // queued.
                    if (!vm.TryingToConnect)
                    {
                        vm.LinkPeripheral(selectedPeripheral);
                    }
                }
            } catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }

        private void btnUnlink_Clicked(object sender, EventArgs e)
        {

        }
    }
}
