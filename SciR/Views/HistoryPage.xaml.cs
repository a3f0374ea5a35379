using SciR.Classes;
using SciR.ViewModels;
using Xamarin.Forms;

namespace SciR.Views
{
    public partial class HistoryPage : ContentPage
    {
        public HistoryPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The samples are read again each time the page shows.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as HistoryViewModel).LoadItemsCommand.Execute(null);
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var sample = args.SelectedItem as SampleData;
            if (sample == null)
                return;

            await Navigation.PushAsync(new SampleDetailPage(new SampleDetailViewModel(sample)));
            // Clearing the selection lets the same row open again.
            ItemsListView.SelectedItem = null;
        }
    }
}
