/*
 * Handles the sign-in screen. At construction a cached customer restores the session; otherwise
 * the login command checks the entered credentials against table storage, copies older local data
 * into SQLite, reloads the customer's applications and caches the customer. The signed-in customer
 * is held in the static TableStorageService.loggedInCustomer, which login, cache restore, logout,
 * sync and backup all read or write. Setting UserLogged drives Title, LogInFormVisible and
 * LoggedInView, so one flag switches between the form and the logged-in view. Logout clears the
 * caches and the stored applications, and the sync and backup commands upload data behind a
 * loading dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

using XF.Material.Forms.UI.Dialogs;
using XF.Material.Forms.UI.Dialogs.Configurations;
using Xamarin.Forms;
using SciR.Resources;
using SciR.Services;
using SciR.Classes;
using Xamarin.Essentials;
using ScirEngine;
using SciR.SqliteDatabase.LocalDatasource;
using SciR.SharedPreferences;
using SciR.SecStorage;

namespace SciR.ViewModels
{
    [DesignTimeVisible(true)]
    public class LoginViewModel : BaseViewModel
    {
        public LoginViewModel()
        {


            Title = ScirResources.loginTitle;

            // The cache check runs on a thread-pool thread and is not awaited, so the constructor
            // returns at once. If a cached customer exists, the view switches to logged-in a
            // moment later through the main-thread dispatch inside checkCacheUser.
            Task.Run(checkCacheUser);

            // Customer and Pass are read when the command runs, not when it is created, so the
            // values currently bound to the form are used.
            LogInWebCommand = new Command(async () => { await LogIn(Customer, Pass).ConfigureAwait(false); });
            LogoutCommand = new Command(() => LogOut());
            SyncCommand = new Command(() => ManualSyncCustomerDatabases());
            backupCommand = new Command(() => ManualBackupCustomerDatabases());

            // Only LogoutCommand is added to the inherited _commands collection; the other three
            // commands are not.
            _commands.Add(LogoutCommand);
        }


        #region "Interface bindings"
        string actualDate;
        public string ActualDate
        {
            get { return actualDate; }
            set
            {
                actualDate = value;
                OnPropertyChanged("ActualDate");
            }
        }
        string userName;
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                OnPropertyChanged("UserName");
            }
        }
        string userCompany;
        public string UserCompany
        {
            get { return userCompany; }
            set
            {
                userCompany = value;
                OnPropertyChanged("UserCompany");
            }
        }
        string userSite;
        public string UserSite
        {
            get { return userSite; }
            set
            {
                userSite = value;
                OnPropertyChanged("UserSite");
            }
        }

        string pass;
        public string Pass
        {
            get { return pass; }
            set
            {
                pass = value;
                OnPropertyChanged("Pass");
            }
        }
        string customer;
        public string Customer
        {
            get { return customer; }
            set
            {
                customer = value;
                OnPropertyChanged("Customer");
            }
        }
        bool userLogged;
        public bool UserLogged
        {
            get { return userLogged; }
            // When the value is true, the setter reads loggedInCustomer.Name, so loggedInCustomer
            // must be set before UserLogged becomes true or the setter throws. Both LogIn and
            // checkCacheUser set it first. The static StaticPropsCentral.isLoggedIn flag is kept
            // equal to this value.
            set
            {
                userLogged = value;
                if (userLogged)
                {
                    Title = ScirResources.welcomeText + TableStorageService.loggedInCustomer.Name.ToString() + "!";
                    LogInFormVisible = false;

                    StaticPropsCentral.isLoggedIn = true;
                }
                else
                {
                    Title = ScirResources.loginText;
                    LogInFormVisible = true;
                    StaticPropsCentral.isLoggedIn = false;
                }
                OnPropertyChanged("UserLogged");
            }
        }
        bool logInFormVisible;
        public bool LogInFormVisible
        {
            get { return logInFormVisible; }
            // LoggedInView is always set to the inverse of this value, so the form and the
            // logged-in view are never visible together when changed through here.
            set
            {
                logInFormVisible = value;


                OnPropertyChanged("LogInFormVisible");
                if (value)
                {
                    LoggedInView = false;
                }
                else
                {
                    LoggedInView = true;
                }
            }
        }
        bool loggedInView;
        public bool LoggedInView
        {
            get { return loggedInView; }
            set
            {
                loggedInView = value;
                OnPropertyChanged("LoggedInView");
            }
        }

        private bool customerLogout;
        public bool CustomerCanLogout
        {
            get => customerLogout;
            // The setter is private and goes through the base SetProperty, so only this class's
            // login and logout paths change it.
            private set => SetProperty(ref customerLogout, value);
        }
        #endregion

        #region "Bindings Events"
        public ICommand LogInWebCommand { get; }
        public ICommand LogoutCommand { get; }

        public ICommand backupCommand { get; }
        public ICommand SyncCommand { get; }
        #endregion

        #region "Methods"
        /// <summary>
        /// The parameters hold the entered credentials. They stay intact even though
        /// checkCacheUser, when it finds no cache, dispatches LogOut, which clears the bound
        /// Customer and Pass fields.
        /// </summary>
        private async Task LogIn(string user, string pass)
        {
            IMaterialModalPage loadingDialog = null;
            try
            {
                // A cached customer ends the attempt here: checkCacheUser has already restored
                // that session, and the user is told to log out first. Because checkCacheUser
                // returns false on any exception, an error there lets a normal sign-in go ahead.
                bool cacheuser = await checkCacheUser();

                if (!cacheuser)
                {
                    var profiles = Connectivity.ConnectionProfiles;
                    // Builds the suffix for the loading message. Wi-Fi is checked after Cellular,
                    // so with both profiles the result is "\n[Wi-Fi]". With neither profile,
                    // "offline" is appended with no line break.
                    string conPro = "offline";
                    if (profiles.Contains(ConnectionProfile.Cellular))
                    {
                        conPro = "\n[Cellular]";
                    }
                    if (profiles.Contains(ConnectionProfile.WiFi))
                    {
                        conPro = "\n[Wi-Fi]";
                    }
                    loadingDialog = await MaterialDialog.Instance.LoadingDialogAsync(message: ScirResources.validatingAccountText + conPro);

                    var cloudService = new TableStorageService();
                    var customer = new TableStorageService.CustomerEntity();
                    // The new entity on the line above is replaced right away; a null result is
                    // treated as rejected credentials.
                    customer = await cloudService.GetUser(user, pass);
                    if (customer != null)
                    {

                        // This must be set before the migration, because the sample migration
                        // reads loggedInCustomer to select that customer's samples.
                        TableStorageService.loggedInCustomer = customer;

                        await CheckMigrationToSQLiteAsync();

                        await loadingDialog.DismissAsync();

                        loadingDialog = await MaterialDialog.Instance.LoadingDialogAsync(message: "Updating please wait..");

                        // Clears both local application stores and downloads the customer's
                        // applications. The cloud application fetch that follows writes into the
                        // SQLite datasource, and readyApps is read only after both have finished.
                        await LoadCustomerApplications(customer);

                        var tableApp = new TableStorageService();


                        await tableApp.GetCustomerCloudApplications(user, pass);

                        App.Singleton.readyApps = await DependencyService.Get<IApplicationLocalDatasource>().GetAllAsListAsync();

                        CustomerCanLogout = true;
                        UserLogged = true;

                        // The password is set on the entity before it goes to the secure cache, so
                        // a session later restored by checkCacheUser carries the password entered
                        // here.
                        customer.Password = pass;

                        await DependencyService.Get<CostumerSecStor>().SetUserCacheAsync(customer);

                        var dbMigSharedPrefs = DependencyService.Get<DbMigrationSharedPreferences>();
                        // After this flag is set, checkCacheUser reads the secure cache instead of
                        // the LiteDB offline cache.
                        if(dbMigSharedPrefs.GetUserLoginCacheMigrated() == false)
                        {
                            dbMigSharedPrefs.SetUserLoginCacheMigrated(true);
                        }

                        fillUserInfo();

                        try
                        {
                            // The task is not awaited, so the location is fetched in the
                            // background and its result is discarded. This catch only sees
                            // exceptions raised before the method's first await.
                            getGeoLocation();
                        }catch(Exception ex)
                        {
                            App.TrackException(ex);
                        }
                    }
                    else
                    {
                        UserLogged = false;
                        TableStorageService.loggedInCustomer = null;
                        CustomerCanLogout = false;

                        // The alert is not awaited, so the loading dialog is closed while the
                        // alert is still open.
                        App.Singleton.MainPage.DisplayAlert(ScirResources.notificationText, ScirResources.loginFailedText, "OK");
                    }
                    await loadingDialog.DismissAsync();
                }
                else
                {
                    App.Singleton.MainPage.DisplayAlert(ScirResources.notificationText, ScirResources.logoutFirstText, "OK");
                }
            }
            catch (Exception ex)
            {
                // Any failure in the sequence, including network or storage errors, is reported to
                // the user as a failed sign-in, and the open loading dialog is closed.
                App.TrackException(ex);
                if (loadingDialog != null)
                {
                    await loadingDialog.DismissAsync();
                }

                App.Singleton.MainPage.DisplayAlert(ScirResources.notificationText, ScirResources.loginFailedText, "OK");
            }
        }

        /// <summary>
        /// Gets current geolocation or last know geolocation for latitude and longitude based on the capabities of the platform and where availble.
        /// </summary>
        /// <returns>Locatoion having latitude and longitude</returns>
        public async Task<Location> getGeoLocation()
        {
            // Both branches start a 3500 ms cancellation. The location call runs on the main
            // thread, while the Task.Run body polls every 500 ms until cancellation fires. The
            // method therefore always returns after roughly 3.5 to 4 s: a fix found after 1 s is
            // still returned only when the polling loop ends.
            try
            {
                #region "CancellationTokenSource"
                var ctsGps = new System.Threading.CancellationTokenSource();

                #endregion
                Location loc;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {

                    // The same token is passed to GetLocationAsync, so a fix that has not arrived
                    // within 3500 ms is cancelled and location stays null.
                    ctsGps.CancelAfter(3500);

                    Location location = null;
                    await Task.Run(async () =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {

                                var request = new GeolocationRequest(GeolocationAccuracy.Best);

                                // With an internet connection, a fresh fix is requested at the
                                // best accuracy.
                                location = await Geolocation.GetLocationAsync(request, ctsGps.Token).ConfigureAwait(false);

                            }
                            catch (FeatureNotEnabledException fneEx)
                            {
                                Console.WriteLine(fneEx);
                            }
                            catch (Exception ex)
                            {
                                // No fix in time (cancelled) or no permission: no location.
                                Console.WriteLine(ex);
                            }
                           
                        });

                        while (!ctsGps.IsCancellationRequested)
                        {
                            System.Threading.Thread.Sleep(500);
                        }
                    }, ctsGps.Token).ConfigureAwait(false);
                    #region "CancellationToken dispossing"
                    // Disposal happens only after the polling loop has seen cancellation, so the
                    // timer has already fired by then.
                    ctsGps.Dispose();
                    #endregion
                    if (location != null)
                    {
                        Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                        loc = location;
                    }
                    else
                    {
                        loc = null;
                    }

                    return loc;
                }
                else
                {
                    ctsGps.CancelAfter(3500);

                    // Offline, only the last known location is used, without any network request.
                    // The starting value has latitude 0, which is why the check below treats a
                    // latitude of 0 as no location.
                    Location location = new Location();
                    await Task.Run(async () =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                
                                location = await Geolocation.GetLastKnownLocationAsync().ConfigureAwait(false);

                            }
                            catch (FeatureNotEnabledException fneEx)
                            {
                                Console.WriteLine(fneEx);
                            }
                            catch (Exception ex)
                            {
                                // No fix in time (cancelled) or no permission: no location.
                                Console.WriteLine(ex);
                            }
                        });

                        while (!ctsGps.IsCancellationRequested)
                        {
                            System.Threading.Thread.Sleep(500);
                        }
                    }, ctsGps.Token).ConfigureAwait(false);
                    #region "CancellationToken dispossing"
                    ctsGps.Dispose();
                    #endregion
                    // Rejects both a null result and an untouched or zero-latitude location. For
                    // example, if GetLastKnownLocationAsync fails, location keeps latitude 0 and
                    // the method returns null.
                    if (location != null && location.Latitude != 0)
                    {
                        Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");

                        loc = location;
                    }
                    else
                    {
                        loc = null;
                    }

                    return loc;
                }
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
                return null;
            }
        }
        private void LogOut()
        {
            try
            {
                // Setting UserLogged to false already makes the form visible and updates
                // StaticPropsCentral.isLoggedIn.
                UserLogged = false;

                TableStorageService.loggedInCustomer = null;

                LogInFormVisible = true;

                CustomerCanLogout = false;

                Customer = "";
                Pass = "";

                // Clears both the LiteDB offline cache and the secure cache, so the next
                // checkCacheUser finds no cached customer whichever migration flag is set.
                LiteDBHelper.DropApplicationsData();
                LiteDBHelper.DropCustomerOfflineCacheData();
                DependencyService.Get<CostumerSecStor>().DestroyUserCache();

                // The SQLite application delete is started without awaiting it, while readyApps is
                // emptied immediately, so the in-memory list is cleared before the table delete
                // may have finished.
                _ = Task.Run(() =>
                {
                    return DependencyService.Get<IApplicationLocalDatasource>().DeleteAllAsync();
                });
                App.Singleton.readyApps = new List<UniversalApplication>();
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
                App.Singleton.MainPage.DisplayAlert(ScirResources.notificationText, ScirResources.logoutFailedText, "OK");
            }
        }
        /// <summary>
        /// Returns true when a cached customer was found and restored, and false otherwise or on
        /// any exception. LogIn depends on this to decide whether to sign in over the network.
        /// </summary>
        public async Task<bool> checkCacheUser()
        {
            try
            {
                var costSecStor = DependencyService.Get<CostumerSecStor>();
                var dbMigSharedPrefs = DependencyService.Get<DbMigrationSharedPreferences>();

                var userCacheMig = dbMigSharedPrefs.GetUserLoginCacheMigrated();

                var cache = new List<TableStorageService.CustomerEntity>();
                // The migration flag chooses the source. When it is set, the secure cache holds at
                // most one entity; otherwise the list comes from the older LiteDB offline cache.
                if (userCacheMig == true)
                {
                    var custEntity = await costSecStor.GetUserCacheAsync();

                    if (custEntity != null)
                    {
                        cache.Add(custEntity);
                    }
                }
                else
                {
                    cache = LiteDBHelper.GetCustomerOfflineCacheData();
                }

                if (cache != null && cache.Count > 0)
                {
                    // Only the first cached entry is used as the session.
                    TableStorageService.loggedInCustomer = cache[0];

                    // A customer read from LiteDB is copied into the secure cache and the flag is
                    // set, so this copy happens only on the first restore after the change.
                    if (userCacheMig == false)
                    {
                        await costSecStor.SetUserCacheAsync(cache[0]);
                        dbMigSharedPrefs.SetUserLoginCacheMigrated(true);
                    }

                    await CheckMigrationToSQLiteAsync().ConfigureAwait(false);

                    // UI-bound properties are changed on the main thread because this method also
                    // runs from Task.Run in the constructor. The method returns true before this
                    // block has necessarily run.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        CustomerCanLogout = true;
                        UserLogged = true;
                        // Also raises the StaticPropertyChanged event, for listeners outside
                        // this instance.
                        OnStaticPropertyChanged("UserLogged");
                        LogInFormVisible = false;
                        fillUserInfo();
                        App.Singleton.readyApps = await DependencyService.Get<IApplicationLocalDatasource>().GetAllAsListAsync();
                    });

                    return true;

                }
                else
                {
                    // With no cache, LogOut runs on the main thread to reset the state and clear
                    // the stores.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LogOut();

                        LogInFormVisible = true;


                    });



                    return false;

                }
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
                return false;
            }
        }



        /// <summary>
        /// Reads the static logged-in customer. If it is null, the NullReferenceException is caught
        /// and tracked, and the fields keep their previous values.
        /// </summary>
        public void fillUserInfo()
        {
            try
            {
                UserName = TableStorageService.loggedInCustomer.Name;
                UserCompany = TableStorageService.loggedInCustomer.Company;
                UserSite = TableStorageService.loggedInCustomer.Site;
                // Shows the current local time in the device culture's default format.
                ActualDate = DateTime.Now.ToString();
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }

        /// <summary>
        /// Both application stores are emptied before the download. Errors are tracked and not
        /// rethrown, so LogIn carries on even if the download fails.
        /// </summary>
        async Task LoadCustomerApplications(TableStorageService.CustomerEntity customer)
        {
            try
            {
                var customerLic = new Aes256();
                LiteDBHelper.DropApplicationsData();
                await DependencyService.Get<IApplicationLocalDatasource>().DeleteAllAsync().ConfigureAwait(false);
                var blob = new BlobStorageService();
                // The license is passed through Aes256.Decrip before being given to the blob
                // download, together with the customer's ContainerName.
                await blob.GetCustomerApplications(customerLic.Decrip(customer.License), customer.ContainerName).ConfigureAwait(false);

            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }

        /// <summary>
        /// Uploads every locally stored sample for the given customer. Failures are tracked and not
        /// rethrown.
        /// </summary>
        async Task SyncCustomerDatabases(TableStorageService.CustomerEntity customer)
        {
            try
            {
                var samples = await DependencyService.Get<ISampleLocalDatasource>().GetAllAsListAsync();
                await TableStorageService.insertReadings(customer, samples).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }

        async Task ManualSyncCustomerDatabases()
        {
            try
            {
                // The dialog is created inside InvokeOnMainThreadAsync, so it is shown from the
                // main thread even though the command starts this work through Task.Run.
                await Task.Run(async () =>
                {
                    await Device.InvokeOnMainThreadAsync(async () =>
                   {
                       IMaterialModalPage loadingDialog = await MaterialDialog.Instance.LoadingDialogAsync(message: ScirResources.syncText).ConfigureAwait(false);
                       try
                       {
                           // With no signed-in customer nothing is uploaded; the dialog opens and
                           // closes, and the completion snackbar still appears.
                           if (TableStorageService.loggedInCustomer != null)
                           {
                               var samples = await DependencyService.Get<ISampleLocalDatasource>().GetAllAsListAsync();
                               await TableStorageService.insertReadings(TableStorageService.loggedInCustomer, samples).ConfigureAwait(false);
                           }
                       }
                       finally
                       {
                           await loadingDialog.DismissAsync().ConfigureAwait(false);
                       }

                   }).ConfigureAwait(false);
                }).ConfigureAwait(false);

                await Task.Run(async () =>
                {
                    await Device.InvokeOnMainThreadAsync(async () =>
                   {
                       await MaterialDialog.Instance.SnackbarAsync(message: ScirResources.syncCompleteText, 1500).ConfigureAwait(false);
                   }).ConfigureAwait(false);
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }

        /// <summary>
        /// Same flow as ManualSyncCustomerDatabases, except that it uploads one customer blob
        /// instead of the samples. It also shows the sync message and the sync-complete snackbar.
        /// </summary>
        async Task ManualBackupCustomerDatabases()
        {
            try
            {
                await Task.Run(async () =>
                {
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        IMaterialModalPage loadingDialog = await MaterialDialog.Instance.LoadingDialogAsync(message: ScirResources.syncText).ConfigureAwait(false);
                        try
                        {
                            if (TableStorageService.loggedInCustomer != null)
                            {
                                await BlobStorageService.UploadCustomerBlob(TableStorageService.loggedInCustomer).ConfigureAwait(false);
                            }
                        }
                        finally
                        {
                            await loadingDialog.DismissAsync().ConfigureAwait(false);
                        }

                    }).ConfigureAwait(false);
                }).ConfigureAwait(false);

                await Task.Run(async () =>
                {

                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await MaterialDialog.Instance.SnackbarAsync(message: ScirResources.syncCompleteText, 1500).ConfigureAwait(false);
                    }).ConfigureAwait(false);
                }).ConfigureAwait(false);

            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }

        /// <summary>
        /// A static event, so listeners can observe login changes without holding this instance;
        /// checkCacheUser raises it after restoring a cached session.
        /// </summary>
        public static event PropertyChangedEventHandler StaticPropertyChanged;
        private static void OnStaticPropertyChanged(string propertyName)
        {
            // The sender is null because the event is static and has no owning instance.
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each data set is copied once, and its flag is set only after SaveManyAsync completes, so
        /// a failure leaves the flag false and the copy is retried on the next call. Nothing is
        /// caught here, so errors reach the caller: LogIn reports a failed sign-in, and
        /// checkCacheUser returns false.
        /// </summary>
        private async Task CheckMigrationToSQLiteAsync()
        {
            var sharedPrefs = DependencyService.Get<DbMigrationSharedPreferences>();

            if (sharedPrefs.GetApplicationsMigrated() == false)
            {
                var applications = LiteDBHelper.GetUniversalApplications();
                await DependencyService.Get<IApplicationLocalDatasource>().SaveManyAsync(applications).ConfigureAwait(false);
                sharedPrefs.SetApplicationsMigrated(true);
            }

            if (sharedPrefs.GetSamplesMigrated() == false)
            {
                // Reads samples for loggedInCustomer, so callers must set the customer before
                // calling this method.
                List<SampleData> sampleDatas = LiteDBHelper.GetAllSamplesData(TableStorageService.loggedInCustomer);

                await DependencyService.Get<ISampleLocalDatasource>().SaveManyAsync(sampleDatas).ConfigureAwait(false);
                sharedPrefs.SetSamplesMigrated(true);
            }


        }

        #endregion
    }
}
