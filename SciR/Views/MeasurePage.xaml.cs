/*
 * Code-behind for a tabbed page that passes its work to the MeasureViewModel in BindingContext. On
 * appearing, it runs a sample-id migration command, loads scan configurations and queues an
 * application refresh. Selecting a list item links that Bluetooth peripheral, and a button unlinks
 * it. A helper builds a name/value cell template, coloured from resources.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SciR.ViewModels;

using ZALRONEX.Spectrometer.OnSiteW.Bluetooth;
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
                // If BindingContext is not a MeasureViewModel, vm is null and the next call
                // throws; the catch reports it instead.
                var vm = BindingContext as MeasureViewModel;
                vm.CheckSamplesIdMigrationCommand.Execute(null);
                vm.LoadScanConfigs();

                // The refresh is queued to the main thread through the thread pool, so it does not
                // run inline inside OnAppearing.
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
                if (selectedPeripheral != null)
                {
                    var vm = BindingContext as MeasureViewModel;
                    // While a connection attempt is running, a selection is ignored, so repeated
                    // taps do not start a second link.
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
            (BindingContext as MeasureViewModel).UnlinkPeripheral();
        }

        /// <summary>
        /// Each cell is a one-row, two-equal-column grid: medium ParameterName text on the left,
        /// small white Value text on the right.
        /// </summary>
        private DataTemplate CreateParameterTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var nameLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = FindColor("LightTextColor")
                };
                nameLabel.SetBinding(Label.TextProperty, "ParameterName");
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);
                grid.Children.Add(nameLabel);

                var valueLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.White
                };
                valueLabel.SetBinding(Label.TextProperty, "Value");
                Grid.SetRow(valueLabel, 0);
                Grid.SetColumn(valueLabel, 1);
                grid.Children.Add(valueLabel);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Checks the page resources first, then the application's, and falls back to
        /// Color.Default; a non-Color value under the key makes the cast throw.
        /// </summary>
        private Color FindColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return (Color)value;
            return Color.Default;
        }
    }
}
