/*
 * Code-behind for a Xamarin.Forms page whose content comes from its XAML.
 */
using SciR.ViewModels;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SciR.Views
{
    [DesignTimeVisible(true)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            // Builds the XAML-declared controls before any code uses them.
            InitializeComponent();
        }
    }
}
