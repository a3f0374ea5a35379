/*
 * One entry of the home menu: its type id, title and icon.
 */
namespace SciR.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
        public string Icon { get; set; }
        public string IconFamily { get; set; }
    }
}
