/*
 * Base class for view models. SetProperty raises PropertyChanged only when a value really changes,
 * and IsBusy and Title are built on it. Subclasses can register commands whose CanExecute state is
 * refreshed on the main thread. Alerts are sent to the main thread from any caller, and a generic
 * helper checks a platform permission and requests it if needed. Dispose only calls the virtual
 * OnDispose hook.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using SciR.Models;
using SciR.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SciR.ViewModels
{
    [DesignTimeVisible(true)]
    public class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        bool isBusy = false;

        /// <summary>
        /// RefreshCanExecutes casts each entry to Command, so only Xamarin.Forms Command instances
        /// should be added here.
        /// </summary>
        protected readonly IList<ICommand> _commands;

        /// <summary>
        /// Resolved on every read. When no service is registered, each read creates a new
        /// MockDataStore, so two reads may return different instances.
        /// </summary>
        public IDataStore<Item> DataStore => Xamarin.Forms.DependencyService.Get<IDataStore<Item>>() ?? new MockDataStore();

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        protected BaseViewModel()
        {
            _commands = new List<ICommand>();
        }

        /// <summary>
        /// Compares with object.Equals and returns false without raising the event when the value
        /// is equal. For example, setting IsBusy to true twice raises PropertyChanged only once.
        /// </summary>
        public bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void RefreshCanExecutes()
        {
            try
            {
                // The try only covers posting the work. An exception inside the callback, such as
                // a failed cast, is not caught here.
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var command in _commands)
                    {
                        ((Command)command).ChangeCanExecute();
                    }
                });
               
            }
            catch(Exception exc)
            {
                System.Console.WriteLine(exc.ToString());
            }
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            // From a background thread, the returned task completes once the alert posted to the
            // main thread has been dismissed.
            if (!MainThread.IsMainThread)
                return MainThread.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(title, message, cancel));
            else
                return Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion


        public void Dispose()
        {
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// Requests the permission only when the first check does not report it as granted. If it
        /// is still not granted, an alert is shown with msgOnError and false is returned.
        /// </summary>
        public async Task<bool> CheckAndAskPermissionAsync<TPermission>(string msgOnError)
            where TPermission : Xamarin.Essentials.Permissions.BasePlatformPermission, new()
        {
            try
            {
                var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<TPermission>();

                if (status != PermissionStatus.Granted)
                    status = await Xamarin.Essentials.Permissions.RequestAsync<TPermission>();


                if (status != PermissionStatus.Granted)
                {
                    await DisplayAlert("ERRO", msgOnError, "OK");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // If the check throws, the error is tracked, a request is posted to the main
                // thread without being awaited, and the method reports the permission as not
                // granted.
                App.TrackException(ex);
                Device.BeginInvokeOnMainThread(async () => {
                   await Xamarin.Essentials.Permissions.RequestAsync<TPermission>();
                });
                return false;
            }
        }

    }
}
