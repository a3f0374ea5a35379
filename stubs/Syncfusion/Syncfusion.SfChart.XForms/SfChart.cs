// Stand-in for Syncfusion.SfChart.XForms: the chart view, axes, color model and line series the app's XAML sets.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ChartColorCollection : List<Color> { }

    public enum ChartColorPalette { Custom }

    public class ChartColorModel : BindableObject
    {
        /// <summary>
        /// With only Custom defined, the palette defaults to Custom here, whereas Syncfusion's
        /// chart defaults to its Metro palette.
        /// </summary>
        public static readonly BindableProperty PaletteProperty = BindableProperty.Create(nameof(Palette), typeof(ChartColorPalette), typeof(ChartColorModel));
        public static readonly BindableProperty CustomBrushesProperty = BindableProperty.Create(nameof(CustomBrushes), typeof(ChartColorCollection), typeof(ChartColorModel));
        public ChartColorPalette Palette { get => (ChartColorPalette)GetValue(PaletteProperty); set => SetValue(PaletteProperty, value); }
        public ChartColorCollection CustomBrushes { get => (ChartColorCollection)GetValue(CustomBrushesProperty); set => SetValue(CustomBrushesProperty, value); }
    }

    public abstract class ChartAxis : BindableObject { }

    public class CategoryAxis : ChartAxis { }

    public class NumericalAxis : ChartAxis { }

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries));
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    }

    public class FastLineSeries : ChartSeries { }

    // One x/y point of a series' ItemsSource.
    public class ChartDataPoint
    {
        public ChartDataPoint(object xValue, double yValue) { XValue = xValue; YValue = yValue; }
        public object XValue { get; }
        public double YValue { get; }
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries> { }

    public class SfChart : View
    {
        public static readonly BindableProperty PrimaryAxisProperty = BindableProperty.Create(nameof(PrimaryAxis), typeof(ChartAxis), typeof(SfChart));
        public static readonly BindableProperty SecondaryAxisProperty = BindableProperty.Create(nameof(SecondaryAxis), typeof(ChartAxis), typeof(SfChart));
        public static readonly BindableProperty ColorModelProperty = BindableProperty.Create(nameof(ColorModel), typeof(ChartColorModel), typeof(SfChart));

        // Series bind against the chart's binding context, as its children would.
        public SfChart()
        {
            Series.CollectionChanged += (s, e) => { foreach (ChartSeries series in e.NewItems ?? new ChartSeries[0]) SetInheritedBindingContext(series, BindingContext); };
        }

        public ChartAxis PrimaryAxis { get => (ChartAxis)GetValue(PrimaryAxisProperty); set => SetValue(PrimaryAxisProperty, value); }
        public ChartAxis SecondaryAxis { get => (ChartAxis)GetValue(SecondaryAxisProperty); set => SetValue(SecondaryAxisProperty, value); }
        public ChartColorModel ColorModel { get => (ChartColorModel)GetValue(ColorModelProperty); set => SetValue(ColorModelProperty, value); }
        public ChartSeriesCollection Series { get; } = new ChartSeriesCollection();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var series in Series) SetInheritedBindingContext(series, BindingContext);
        }
    }
}
