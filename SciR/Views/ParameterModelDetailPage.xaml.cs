/*
 * Content page that shows a parameter model detail view and binds its XAML to a view model passed
 * in by the caller.
 */
using System.ComponentModel;
using SciR.Models;
using SciR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SciR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(true)]
    public partial class ParameterModelDetailPage : ContentPage
    {
        private ParameterModelDetailPageViewModel viewModel;

        public ParameterModelDetailPage(ParameterModelDetailPageViewModel viewModel)
        {
            InitializeComponent();

            // One assignment stores the view model and makes it the binding source for the page's
            // XAML bindings.
            BindingContext = this.viewModel = viewModel;
        }

        /// <summary>
        /// Without an argument, the viewModel field stays null and no BindingContext is set here.
        /// </summary>
        public ParameterModelDetailPage()
        {
            InitializeComponent();
        }

    }
}
