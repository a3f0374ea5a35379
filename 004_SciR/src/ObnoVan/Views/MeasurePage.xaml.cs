using ObnoVan.ViewModels;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObnoVan.Views
{
    [DesignTimeVisible(true)]
    public partial class MeasurePage : TabbedPage
    {
        public MeasurePage ()
        {
            InitializeComponent();
        }

        private DataTemplate CreateParameterTemplate()
        {
            // The factory runs once per cell, so each row gets its own grid and labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // Two star columns split the row width evenly between name and value.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var nameLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = FindColor("LightTextColor")
                };
                // These paths resolve against each list item.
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
        /// Page resources win over application resources; a key found in neither gives
        /// Color.Default. A non-Color value under the key throws on the cast.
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
