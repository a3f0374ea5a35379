/*
 * Sets up the application at startup: it registers the component license, starts database
 * initialization in the background, listens for Bluetooth peripheral discovery, and creates a
 * ConnectionManager that opens a link whenever a LinkPeripheral message carrying an IBlePeripheral
 * arrives. Discovered peripherals are passed on through MessagingCenter, so pages learn of them
 * without holding the Bluetooth manager. Other code reaches the running instance through Singleton
 * to control scanning and to build spectrometer objects over the current link. Errors from scan
 * control go to App Center instead of being thrown.
 */
using SciR.SqliteDatabase;
using Syncfusion.Licensing;
using System;
using System.Collections.Generic;
using SciR.Classes;
using ZALRONEX.Spectrometer.OnSiteW;
using ZALRONEX.Spectrometer.OnSiteW.Bluetooth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Runtime.InteropServices.ComTypes;
using XF.Material.Forms;
using SciR.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using ScirEngine;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace SciR
{
    public partial class App : Application
    {
        private readonly IBluetoothManager _bluetoothManager ;

        internal List<UniversalApplication> readyApps = new List<UniversalApplication>();

        public App()
        {
            //Licensing for Syncfusion
            SyncfusionLicenseProvider.RegisterLicense(Lic.tLic());
            InitializeComponent();
            // Database initialization runs on the thread pool and is not awaited, so the
            // constructor and first page do not wait for it.
            Task.Run(DependencyService.Get<DbContext>(DependencyFetchTarget.GlobalInstance).InitAsync);

            _bluetoothManager = DependencyService.Get<IBluetoothManager>();
            _bluetoothManager.PeripheralDiscovered += OnBluetoothManagerPeripheralDiscovered;
            // ConnectionManager must exist before the subscription below and before
            // EnablePeripheralScan, because both read it.
            ConnectionManager = new ConnectionManager();
            MessagingCenter.Subscribe<IBlePeripheral>(this, MessageIds.LinkPeripheral, p => ConnectionManager.Start(p));
            Material.Init(this);
            MainPage = new MainPage();
            // EnablePeripheralScan is async void, so the constructor returns without waiting for
            // the scan to start.
            EnablePeripheralScan(true);

        }

        /// <summary>
        /// Returns null if Current is not an App instance.
        /// </summary>
        internal static App Singleton => Current as App;
        internal ConnectionManager ConnectionManager { get; private set; }

        public bool GetPeripheralStatus()
        {
            return ConnectionManager.PeripheralStatus;
        }

        public async Task RefreshToAvoidStuck()
        {
            try
            {
                _bluetoothManager.StopPeripheralScan();
                _bluetoothManager.ClearDiscoveredPeripherals();
                _bluetoothManager.StartPeripheralScan();
                ConnectionManager.ResetPeripheralConnectivity(); 
            }
            catch (Exception ex)
            {
                TrackException(ex);
            }
        }

        /// <summary>
        /// If enable is true and a peripheral is already linked, this stops the connection and does
        /// not start a scan. If enable is true and nothing is linked, it starts a scan. If enable
        /// is false, it stops the scan and clears the discovered list.
        /// </summary>
        internal async void EnablePeripheralScan(bool enable)
        {
            try
            {
                if (enable && _bluetoothManager != null)
                {
                    if (ConnectionManager.PeripheralStatus)
                    {
                        await ConnectionManager.Stop().ConfigureAwait(false);
                    }

                    else
                        _bluetoothManager.StartPeripheralScan();
                }
                else
                {
                    _bluetoothManager.StopPeripheralScan();
                    _bluetoothManager.ClearDiscoveredPeripherals();
                }

            }
            catch (Exception ex)
            {
                TrackException(ex);
            }
        }

        /// <summary>
        /// The transceiver needs both the linked peripheral and its write characteristic. If either
        /// is null, this returns null, so callers must check the result. Each call builds a new
        /// transceiver.
        /// </summary>
        internal IMobileMicroNIR CreateMobileMicroNIR()
        {
            return ConnectionManager.Peripheral != null && ConnectionManager.WriteCharacteristic != null ?
              Factory.CreateMicroNIR(new BluetoothPacketTransceiver(_bluetoothManager, ConnectionManager.Peripheral, ConnectionManager.WriteCharacteristic)) : null;
        }

        /// <summary>
        /// Follows the same null rule as CreateMobileMicroNIR, but wraps the transceiver in a
        /// MobileMicroNIRSpectrometer instead of going through Factory.
        /// </summary>
        internal MobileMicroNIRSpectrometer CreateSpectrometer()
        {
            return ConnectionManager.Peripheral != null && ConnectionManager.WriteCharacteristic != null ?
              new MobileMicroNIRSpectrometer(new BluetoothPacketTransceiver(_bluetoothManager, ConnectionManager.Peripheral, ConnectionManager.WriteCharacteristic)) : null;
        }


        protected override void OnStart()
        {
            base.OnStart();
            AppCenter.Start("android=00000000-0000-0000-0000-000000000000;", 
                   typeof(Analytics), typeof(Crashes)); 
            
        }

        protected override void OnSleep()
        {
            base.OnSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Because it is static, other code can report errors without an App instance.
        /// </summary>
        public static void TrackException(Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }

        private void OnBluetoothManagerPeripheralDiscovered(IBlePeripheral p)
        {
            // The sender type is IBlePeripheral, so subscribers must use that type to receive it.
            // Scan results come on the Bluetooth thread; subscribers change on the main thread.
            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(p, MessageIds.PeripheralDiscovered));
        }
    }
}
