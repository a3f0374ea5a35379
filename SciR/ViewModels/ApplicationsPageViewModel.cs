/*
 * Holds the list of applications shown on a page and refreshes it from memory, the local
 * datasource or the cloud. A load takes App.Singleton.readyApps when it is set, otherwise it reads
 * every record from the local datasource, and then replaces Items on the main thread. A sync shows
 * a loading dialog and reads the cached customer. It then drops the local application data,
 * downloads from blob storage and fetches the cloud applications from table storage. Finally it
 * rereads the local datasource, stores that list in readyApps and runs a load again. IsBusy keeps
 * two loads from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using SciR.Classes;
using SciR.Resources;
using SciR.Services;
using SciR.SqliteDatabase.LocalDatasource;
using ScirEngine;
using XF.Material.Forms.UI.Dialogs;
using Xamarin.Forms;

namespace SciR.ViewModels
{
    public class ApplicationsPageViewModel : BaseViewModel
    {
        #region Properties
        public ObservableCollection<UniversalApplication> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        private ICommand syncCommand;
        public ICommand SyncCommand
        {
            get
            {
                // Created on the first read; every later read returns the same Command.
                return syncCommand ?? (syncCommand = new Command(async () => await SyncCommandExecute()));
            }
        }
        #endregion

        #region Constructor
        public ApplicationsPageViewModel()
        {
            Items = new ObservableCollection<UniversalApplication>();
            // The load runs on a thread pool task, so the command returns at once; the load's own
            // try/catch handles its errors.
            LoadItemsCommand = new Command(() => { Task.Run(() => ExecuteLoadItemsCommand()); });
        }
        #endregion

        #region Methods
        public async Task ExecuteLoadItemsCommand()
        {
            try
            {
                // While a load is running, a second call only writes to the console and returns.
                // IsBusy is cleared inside the main-thread callback, so it stays true until Items
                // has been refilled.
                if (!IsBusy) { 
                 IsBusy = true;
                List<UniversalApplication> _items = new List<UniversalApplication>();
                //Get all applications on the database or on cloud
                if (App.Singleton.readyApps != null)
                {
                    // _items refers to the same list object as readyApps; no copy is made.
                    _items = App.Singleton.readyApps;
                }
                else
                {
                    _items = await DependencyService.Get<IApplicationLocalDatasource>().GetAllAsListAsync();
                }

                // Items is bound to the page, so it is changed on the main thread. This method
                // returns before the callback runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        Items.Clear();
                        foreach (var item in _items)
                        {
                            Items.Add(item);
                        }
                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                            App.TrackException(ex);
                        IsBusy = false;
                    }
                });
                 
            }
            else
                Console.WriteLine("Busy updating applications!!");

            }
            catch (Exception ex)
            {
                App.TrackException(ex);
                IsBusy = false;
            }
        }

        private async Task SyncCommandExecute()
        {
            var loadingDialog = await MaterialDialog.Instance.LoadingDialogAsync(message: ScirResources.syncText);
            
            // After ConfigureAwait(false), the following steps may run off the main thread, which
            // is why the final update is posted back to it.
            TableStorageService.CustomerEntity customer = await DependencyService.Get<SecStorage.CostumerSecStor>().GetUserCacheAsync().ConfigureAwait(false);

            // clean up previous applications and download the ones available

            await LoadCustomerApplications(customer).ConfigureAwait(false);

            TableStorageService _tableStorageService = new TableStorageService();

            // Runs after the blob download, using the stored login and password rather than the
            // decrypted license.
            await _tableStorageService.GetCustomerCloudApplications(customer.LogIn, customer.Password).ConfigureAwait(false);


            //It's come from database clean up after sync it's up to date with azure
            List<UniversalApplication> apps = await DependencyService.Get<IApplicationLocalDatasource>().GetAllAsListAsync().ConfigureAwait(false);

            await loadingDialog.DismissAsync();
            Device.BeginInvokeOnMainThread(async () => {
                // The old list is emptied and then replaced. Items is a separate
                // ObservableCollection, so the page keeps its rows until the reload runs.
                App.Singleton.readyApps?.Clear();
                App.Singleton.readyApps = apps;
                // readyApps is now set, so the reload shows the freshly read list. If a load is
                // already running, the reload is skipped.
                await ExecuteLoadItemsCommand();
            });
        }
        
        /// <summary>
        /// Clears local application data before decrypting the customer license and downloading
        /// that customer's applications from its container. Any error is tracked and swallowed, so
        /// the sync goes on to the table storage step.
        /// </summary>
        private async Task LoadCustomerApplications(TableStorageService.CustomerEntity customer)
        {
            try
            {
                Aes256 customerLic = new Aes256();
                LiteDBHelper.DropApplicationsData();
                await DependencyService.Get<IApplicationLocalDatasource>().DeleteAllAsync().ConfigureAwait(false);   
                //get all the applications from the cloud
                BlobStorageService _blobStorageService = new BlobStorageService();
                await _blobStorageService.GetCustomerApplications(customerLic.Decrip(customer.License),customer.ContainerName).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }
        #endregion
    }
}
