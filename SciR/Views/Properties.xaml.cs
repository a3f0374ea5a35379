/*
 * A Xamarin.Forms page that loads its XAML layout when constructed and holds three fixed
 * Microcharts entries with colors, month labels and value labels. Exceptions raised while the page
 * appears go to App.TrackException instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microcharts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Entry = Microcharts.Entry;

namespace SciR.Views
{
    [DesignTimeVisible(true)]
    public partial class Properties : ContentPage
    {
        /// <summary>
        /// Each entry's float value matches its ValueLabel text, so the shown label equals the
        /// charted value.
        /// </summary>
        private List<Entry> entries = new List<Entry>() {
          new Entry(50f)
          {
              Color = SkiaSharp.SKColor.Parse ("#266489"),
              Label = "January",
              ValueLabel = "50"
          },
          new Entry(20f)
          {
              Color = SkiaSharp.SKColor.Parse ("#68B9C0"),
              Label = "Feb",
              ValueLabel = "20"
          },
          new Entry(30f)
          {
              Color = SkiaSharp.SKColor.Parse ("#90D585"),
              Label = "March",
              ValueLabel = "30"
          }
        };
        public Properties()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            try
            {
                // A failure in the base appearing logic is reported and swallowed, so it does not
                // propagate out of OnAppearing.
                base.OnAppearing();
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }
        private async void readToolbarBtn_OnClick(object sender, EventArgs e)
        {

        }
    }
}
