// Stand-in for XF.Material.Forms.Material: Init keeps the application whose navigation shows the dialogs.
using Xamarin.Forms;

namespace XF.Material.Forms
{
    public static class Material
    {
        internal static Application Application { get; private set; }

        public static void Init(Application app) { Application = app; }
    }
}
