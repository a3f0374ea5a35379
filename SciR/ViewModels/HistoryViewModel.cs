using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SciR.Classes;
using SciR.Services;
using SciR.SqliteDatabase.LocalDatasource;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SciR.ViewModels
{
    public class HistoryViewModel : BaseViewModel
    {
        /// <summary>
        /// Cached command instance, created on first read of BackupDbCommand by the null-coalescing
        /// assignment below, so bindings always get the same command object.
        /// </summary>
        private ICommand backupDbCommand;
        public ICommand BackupDbCommand
        {
            get
            {
                return backupDbCommand ?? (backupDbCommand = new Command(async () => await
                       BackupDbCommandExecute()));
            }
        }
        public HistoryViewModel()
        {
            Items = new ObservableCollection<Classes.SampleData>();
            _items = new ObservableCollection<Classes.SampleData>();
            // Both commands wrap their work in Task.Run, so the command returns at once and the
            // work runs on a background thread; nothing awaits the returned task, so exceptions
            // must be caught inside the methods themselves.
            LoadItemsCommand = new Command(() => Task.Run(() => ExecuteLoadItemsCommand()));
            exportXlsxCommand = new Command(() => Task.Run(() => ExportXlsx()));
        }
        public ICommand exportXlsxCommand { get; }
        /// <summary>
        /// Private backing store for Items; the constructor assigns it after Items, so the second
        /// new collection replaces the first.
        /// </summary>
        private ObservableCollection<Classes.SampleData> _items { get; set; }
        public ObservableCollection<Classes.SampleData> Items
        {
            get { return _items; }
            // Raises the instance PropertyChanged so bindings to this view model pick up a
            // replaced collection.
            set { _items = value; OnPropertyChanged("Items"); }
        }
        public Command LoadItemsCommand { get; set; }

        /// <summary>
        /// Holds IsBusy true for the whole export and resets it on both the success path and the
        /// catch path, so a failed export does not leave the view model stuck busy.
        /// </summary>
        public async Task ExportXlsx()
        {
            try
            {
                IsBusy = true;
                await Task.Run(() => ExportReports.WriteLiteDBofAnaliseToExcel());
                IsBusy = false;
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
                IsBusy = false;
            }
        }

        public async Task ExecuteLoadItemsCommand()
        {
            try
            {
                // The IsBusy guard makes overlapping loads no-ops rather than queued; IsBusy is
                // only cleared inside the main-thread callback, so it stays true until the UI
                // update has finished.
                if (!IsBusy)
                {
                    IsBusy = true;
                    List<SampleData> LoadedSample = await DependencyService.Get<ISampleLocalDatasource>().GetAllAsListAsync();
                    // Collection changes are marshalled to the main thread because bound
                    // ObservableCollection updates must happen on the UI thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            Items.Clear();
                            foreach (SampleData item in LoadedSample)
                            {
                                Items.Add(item);
                            }
                            // Replaces the collection with a reversed copy; for example, loaded
                            // rows A, B, C end up shown as C, B, A.
                            Items = new System.Collections.ObjectModel.ObservableCollection<Classes.SampleData>(Items.Reverse());
                            // This raises the StaticPropertyChanged event with a null sender, so
                            // it reaches listeners on every instance, separately from the instance
                            // notification.
                            OnStaticPropertyChanged("Items");

                            if (LoadedSample.Count() == 0) //banco dará erro ao fazer a consulta
                            {
                                // With zero rows the list is replaced by a single placeholder item
                                // whose Name is the empty-database text, so the view shows one
                                // entry instead of nothing.
                                Items.Clear();
                                var emptyDatabase = new Classes.SampleData();
                                emptyDatabase.Name = "<Database Empty>";
                                Items.Add(emptyDatabase);
                                OnStaticPropertyChanged("Items");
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
                {
                    Console.WriteLine("Busy with samples database updating!!");
                }
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
                IsBusy = false;
            }
        }

        public static event System.ComponentModel.PropertyChangedEventHandler StaticPropertyChanged;
        private static void OnStaticPropertyChanged(string propertyName)
        {
            // The sender is null because the event is static, so handlers cannot tell which
            // instance raised it.
            StaticPropertyChanged?.Invoke(null, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private async Task BackupDbCommandExecute()
        {
            // Backup only runs on Android; on other platforms the command silently does nothing.
            if (Device.RuntimePlatform != Device.Android)
            {
                return;
            }
            // Read permission is requested before write permission, each awaited in turn before
            // the copy starts.
            await this.CheckAndAskPermissionAsync<Permissions.StorageRead>("Você precisa conceder acesso ao armazenamento!");
            await this.CheckAndAskPermissionAsync<Permissions.StorageWrite>("Você precisa conceder acesso ao armazenamento!");
            // The context is resolved before the try block, so only the copy step below is covered
            // by the error alert.
            var dbContext = DependencyService.Get<SqliteDatabase.DbContext>();
            try
            {
                // Fixed file name, so every backup is written to Downloads under the same name.
                var saveFilePath = "ispectral_banco_de_dados.db3";
                // save a copy to downloads folder
                DependencyService.Get<IFileCopyService>().CopyFileToDownloads(dbContext.DbPath, saveFilePath);
            }
            catch (Exception)
            {
                // Any exception from the copy shows this alert; unlike the other handlers, it is
                // not passed to App.TrackException.
                await DisplayAlert("ERRO", "Houve um erro ao tentar realizar o backup! Por favor, tente novamente ou entre em contato com o suporte.", "OK");
            }
        }
    }
}
