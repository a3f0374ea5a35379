/*
 * Fills a bindable list with an application's models, uppercasing each model's application name on
 * the way in. The constructor loads once right away and keeps a command for reloading the same
 * application.
 */
using SciR.Classes;
using SciR.Views;
using System;

using Xamarin.Forms;
using System.Collections.ObjectModel;


namespace SciR.ViewModels
{
    public class ParameterModelsPageViewModel : BaseViewModel
    {
        public ObservableCollection<UniversalModel> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        /// <summary>
        /// With a null application, Items stays empty and LoadItemsCommand stays null.
        /// </summary>
        public ParameterModelsPageViewModel(UniversalApplication item = null)
        {
            Items = new ObservableCollection<UniversalModel>();
            if (item != null)
            {
                LoadItemsCommand = new Command(async () => ExecuteLoadItemsCommand(item));
                ExecuteLoadItemsCommand(item);
            }
        }

        public void ExecuteLoadItemsCommand(UniversalApplication item)
        {
            // Stops a second load from starting while one is already running.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Items.Clear();
                for(int j=0;j<item.Models.Count;j++)
                {
                    // This changes the shared model objects themselves, and running it again gives
                    // the same result.
                    item.Models[j].ApplicationName = item.Models[j].ApplicationName.ToUpper();
                    Items.Add(item.Models[j]);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so Items may be left partly filled.
                App.TrackException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }       
    }
}
