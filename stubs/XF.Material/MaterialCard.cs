// Stand-in for XF.Material.Forms.UI.MaterialCard: a Frame whose Elevation casts its shadow.
using Xamarin.Forms;

namespace XF.Material.Forms.UI
{
    public class MaterialCard : Frame
    {
        public static readonly BindableProperty ElevationProperty = BindableProperty.Create(nameof(Elevation), typeof(int), typeof(MaterialCard), 1,
            propertyChanged: (b, o, n) => ((MaterialCard)b).HasShadow = (int)n > 0);

        public int Elevation
        {
            get => (int)GetValue(ElevationProperty);
            set => SetValue(ElevationProperty, value);
        }
    }
}
