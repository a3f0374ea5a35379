/*
 * A Xamarin.Forms page whose XAML-compiled controls bind to a SampleDetailViewModel passed into
 * its constructor.
 */
using SciR.Translation;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Syncfusion.SfChart.XForms;

using SciR.ViewModels;

namespace SciR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SampleDetailPage : ContentPage
    {
        SampleDetailViewModel viewModel;

        public SampleDetailPage(SampleDetailViewModel viewModel)
        {
            InitializeComponent();

            // The field and BindingContext hold the same view model, so the XAML bindings read
            // from the instance the caller supplied.
            BindingContext = this.viewModel = viewModel;
        }
    }
}
