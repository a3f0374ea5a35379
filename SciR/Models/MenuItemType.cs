namespace SciR.Models
{
    /// <summary>
    /// The flyout menu entries; MainPage.NavigateFromMenu gets the value as an int.
    /// </summary>
    public enum MenuItemType
    {
        Login,
        Measure,
        Historic,
        Browse
    }
}
