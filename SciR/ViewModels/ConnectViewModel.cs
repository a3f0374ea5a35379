using System;
using System.Collections.ObjectModel;
using System.Linq;
using SciR.Classes;
using System.Threading.Tasks;
using ZALRONEX.Spectrometer.OnSiteW.Bluetooth;
using Xamarin.Forms;
using System.Threading;
using SciR.Resources;

namespace SciR.ViewModels
{
    public class ConnectViewModel : BaseViewModel
    {
        private ObservableCollection<IBlePeripheral> _DiscoveredPeripherals;
        string connectedPeripheral;

        public ObservableCollection<IBlePeripheral> DiscoveredPeripherals
        {
            get { return _DiscoveredPeripherals; }
            set
            {
                _DiscoveredPeripherals = value;
                OnPropertyChanged("DiscoveredPeripherals");
            }
        }

        public ConnectViewModel()
        {
            DiscoveredPeripherals = new ObservableCollection<IBlePeripheral>();
        }

        public string ConnectedPeripheral
        {
            get { return connectedPeripheral; }
            set { connectedPeripheral = value; OnPropertyChanged("ConnectedPeripheral"); }
        }

        /// <summary>
        /// Subscribes before the scan starts, and clears the peripherals the app's own scan already
        /// reported, so they are reported again to this list. Scanning stops after unsubscribing.
        /// </summary>
        internal void EnablePeripheralScan(bool enable)
        {
            try
            {
                    if (enable)
                    {
                        MessagingCenter.Subscribe<IBlePeripheral>(this, MessageIds.PeripheralDiscovered, HandlePeripheralDiscovered);
                        DependencyService.Get<IBluetoothManager>().ClearDiscoveredPeripherals();
                    }
                    else
                    {
                        MessagingCenter.Unsubscribe<IBlePeripheral>(this, MessageIds.PeripheralDiscovered);
                    }
                    App.Singleton.EnablePeripheralScan(enable);
            }
            catch(Exception ex)
            {
                App.TrackException(ex);
            }
        }

        internal void LinkPeripheral(IBlePeripheral p)
        {
            EnablePeripheralScan(false);       // No more scan
            MessagingCenter.Send(p, MessageIds.LinkPeripheral);   // Try to connect
            // Set as soon as the link request is sent. It does not wait for the connection result.
            this.ConnectedPeripheral = p.Name;
        }

        /// <summary>
        /// async void, so callers cannot await it or see its exceptions. After the awaited Stop,
        /// the remaining steps go on on the caller's (main) thread.
        /// </summary>
        internal async void UnlinkPeripheral()
        {
            var manager = DependencyService.Get<IBluetoothManager>();
            DiscoveredPeripherals.Clear();
            manager.ClearDiscoveredPeripherals();
            if (App.Singleton.ConnectionManager.Peripheral != null)
            {
                // Stop disconnects after setting its stop flag; a disconnect sent before it would be
                // taken for a dropped link and reconnected.
                await App.Singleton.ConnectionManager.Stop();
            }

            EnablePeripheralScan(true);
            MessagingCenter.Send(App.Singleton.ConnectionManager, MessageIds.UnlinkPeripheral);
            this.ConnectedPeripheral = "";
        }

        /// <summary>
        /// Keeps only names containing "NIR" and drops any peripheral whose name is already listed.
        /// </summary>
        void HandlePeripheralDiscovered(IBlePeripheral p)
        {
            bool already_added = false;
            foreach (IBlePeripheral d in DiscoveredPeripherals)
            {
                if (d.Name == p.Name)
                {
                    already_added = true;
                }
            }
            if (p.Name.Contains("NIR")  && !already_added)
            {
                DiscoveredPeripherals.Add(p);
            }
            
        }

        /// <summary>
        /// Never returns and blocks its thread, so it must run on a dedicated background thread. It
        /// checks every 5 s and waits 60 s after an error.
        /// </summary>
        public void searchPeripherals()
        {
            while (true)
            {
                try
                {


                    var manager = DependencyService.Get<IBluetoothManager>();
                    bool anyPeriph = manager.DiscoveredPeripherals.Any();

                    if (!anyPeriph)
                    {
                        // The bound list is changed on the main thread, like its other changes.
                        Device.BeginInvokeOnMainThread(() => DiscoveredPeripherals.Clear());
                    }

                    System.Threading.Thread.Sleep(5000);
                }
                catch (Exception ex)
                {
                    App.TrackException(ex);
                    System.Threading.Thread.Sleep(60000);
                }
            }
        }
    }
}
