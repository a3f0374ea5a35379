using SciR.Translation;
using Xamarin.Forms;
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

            // InitializeComponent runs first, so the XAML controls exist before they receive this
            // binding context.
            BindingContext = this.viewModel = viewModel;
        }
    }
}
