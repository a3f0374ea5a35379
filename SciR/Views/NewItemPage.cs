using System;
using SciR.Models;
using SciR.Resources;
using SciR.Services;
using Xamarin.Forms;

namespace SciR.Views
{
    /// <summary>
    /// Template page: one entry for the item's text; Save stores the item and closes the modal.
    /// </summary>
    public class NewItemPage : ContentPage
    {
        public NewItemPage()
        {
            var item = new Item { Id = Guid.NewGuid().ToString() };
            var text = new Entry();
            var save = new Button { Text = ScirResources.saveText };
            save.Clicked += async (sender, e) =>
            {
                item.Text = text.Text;
                await (DependencyService.Get<IDataStore<Item>>() ?? new MockDataStore()).AddItemAsync(item);
                await Navigation.PopModalAsync();
            };
            Title = ScirResources.newItemTitle;
            Content = new StackLayout { Children = { text, save } };
        }
    }
}
