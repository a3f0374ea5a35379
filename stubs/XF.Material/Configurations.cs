// Stand-in for XF.Material.Forms.UI.Dialogs.Configurations: the namespace the app imports; its dialogs use the default look.
namespace XF.Material.Forms.UI.Dialogs.Configurations
{
    public class MaterialLoadingDialogConfiguration { }
}
