namespace SciR.Views
{
    using System;
    using System.ComponentModel;
    using SciR.Classes;
    using SciR.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Implements a class for the ParametersModel Page
    /// </summary>
    [DesignTimeVisible(true)]
    public partial class ParameterModelsPage : ContentPage
    {
        /// <summary>
        /// The view model
        /// </summary>
        private readonly ParameterModelsPageViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterModelsPage"/> class
        /// Constructor
        /// </summary>
        /// <param name="viewModel">The view model</param>
        public ParameterModelsPage(ParameterModelsPageViewModel viewModel)
        {
            this.InitializeComponent();

            // The XAML bindings Items, LoadItemsCommand and IsBusy resolve against this view
            // model.
            this.BindingContext = this.viewModel = viewModel;
        }

        /// <summary>
        /// Called when [item selected]
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="args">The <see cref="SelectedItemChangedEventArgs"/> instance containing the event data.</param>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as UniversalModel;
            // Clearing the selection below raises ItemSelected again with a null item, so this
            // return keeps that second call from opening a page.
            if (item == null)
            {
                return;
            }

            // The selection is cleared only after the push finishes. ItemSelected fires only when
            // the selection changes, so without clearing it, tapping the same row again would do
            // nothing.
            await this.Navigation.PushAsync(new ParameterModelDetailPage(new ParameterModelDetailPageViewModel(item)));

            // Manually deselect item.
            this.ItemsListView.SelectedItem = null;
        }

        /// <summary>
        /// Called when [add item clicked]
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>  
        async void AddItem_Clicked(object sender, EventArgs e)
        {
            // Wrapping the form in a NavigationPage gives the modal its own navigation bar.
            await this.Navigation.PushModalAsync(new NavigationPage(new NewItemPage()));
        }

        /// <summary>
        /// Called when [appearing]
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
