/*
 * A simple item with an id, text and description.
 */
namespace SciR.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
