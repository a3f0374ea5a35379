/*
 * Lists applications: tapping one opens its parameter models page, the add button opens a modal
 * new-item page, and each appearance starts a background reload through the view model.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using SciR.Models;
using SciR.Classes;

using Xamarin.Forms;
using SciR.Services;
using SciR.ViewModels;

namespace SciR.Views
{
    [DesignTimeVisible(true)]
    public partial class ApplicationsPage : ContentPage
    {
        ApplicationsPageViewModel viewModel;
        public ApplicationsPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new ApplicationsPageViewModel();
        }

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as UniversalApplication;
            // Clearing the selection below raises this event again with a null item, which ends
            // here.
            if (item == null)
                return;

            await Navigation.PushAsync(new ParameterModelsPage(new ParameterModelsPageViewModel(item)));

             // Clearing the selection lets the same item be tapped again after returning.
             ItemsListView.SelectedItem = null;
        }

        private async void AddItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new NewItemPage()));
        }

        protected override void OnAppearing()
        {

            base.OnAppearing();

            var vm = BindingContext as ApplicationsPageViewModel;
            // The load is not awaited, so it runs on the thread pool while the page appears.
            Task.Run(() => { return vm.ExecuteLoadItemsCommand(); });
        }
    }
}
