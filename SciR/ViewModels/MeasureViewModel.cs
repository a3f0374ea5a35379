/*
 * Drives the measuring screen, building on ConnectViewModel's peripheral list. It seeds that list
 * with the peripheral the app's ConnectionManager already holds, loads scan settings from SQLite,
 * and takes the ready applications from App. It exposes two commands: a one-time move of samples
 * from the LiteDB store into SQLite, and a read of the linked device's properties. The property
 * read runs on a worker thread and passes its results to the main thread, where the bound console,
 * chart and state text are changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microcharts;
using SciR.Classes;
using SciR.Models;
using SciR.Resources;
using SciR.Services;
using SciR.SharedPreferences;
using SciR.SqliteDatabase;
using SciR.SqliteDatabase.LocalDatasource;
using SkiaSharp;
using Xamarin.Forms;
using ZALRONEX.Spectrometer.OnSiteW;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;
using Entry = Microcharts.Entry;

namespace SciR.ViewModels
{
    /// <summary>
    /// MeasurePage: the devices tab (peripheral list, link and unlink from ConnectViewModel) and the
    /// Properties tab, which reads the linked device.
    /// </summary>
    public class MeasureViewModel : ConnectViewModel
    {
        /// <summary>
        /// This stays "not linked" until a property read succeeds and replaces it with the serial
        /// number.
        /// </summary>
        string deviceState = ScirResources.notLinkedText;
        Chart chart;

        public MeasureViewModel()
        {
            // The device linked on ConnectPage is listed first.
            if (App.Singleton.ConnectionManager.Peripheral != null)
            {
                DiscoveredPeripherals.Add(App.Singleton.ConnectionManager.Peripheral);
            }
            CheckSamplesIdMigrationCommand = new Command(async () => await CheckSamplesIdMigration());
            // Task.Run keeps the device calls off the UI thread; ReadDeviceProperties moves its
            // own results back to the main thread.
            DevicePropertiesCommand = new Command(() => Task.Run(ReadDeviceProperties));
        }

        public ICommand CheckSamplesIdMigrationCommand { get; }
        public ICommand DevicePropertiesCommand { get; }
        public ObservableCollection<string> MessagesConsole { get; } = new ObservableCollection<string>();
        public ScanConfigs ScanConfigs { get; private set; }
        public List<UniversalApplication> Applications { get; private set; }

        public string DeviceState
        {
            get { return deviceState; }
            set { SetProperty(ref deviceState, value); }
        }

        public Chart Chart
        {
            get { return chart; }
            set { SetProperty(ref chart, value); }
        }

        /// <summary>
        /// True while a peripheral is linked but its connection has not reached Ready.
        /// </summary>
        public bool TryingToConnect => App.Singleton.ConnectionManager.Peripheral != null && !App.Singleton.GetPeripheralStatus();

        /// <summary>
        /// The ScanConfigs row, or the defaults when there is none.
        /// </summary>
        public async Task LoadScanConfigs()
        {
            try
            {
                var db = await DependencyService.Get<DbContext>().GetConnectionAsync();
                // With no row in the table, ScansCount 1 is the default. If the read throws,
                // ScanConfigs keeps its earlier value, which is null before the first load.
                ScanConfigs = await db.Table<ScanConfigs>().FirstOrDefaultAsync() ?? new ScanConfigs { ScansCount = 1 };
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }

        public void RefreshApplications()
        {
            // No change notification is raised here, so bindings see the new list only when they
            // read the property again.
            Applications = App.Singleton.readyApps;
        }

        /// <summary>
        /// One-time move of the signed-in customer's samples from the old LiteDB store; the flag is
        /// set only after the save.
        /// </summary>
        private async Task CheckSamplesIdMigration()
        {
            try
            {
                var sharedPrefs = DependencyService.Get<DbMigrationSharedPreferences>();
                // A signed-in customer is needed to build the LiteDB file name; for example,
                // Company C and PartitionKey P give "C-P-database.db".
                if (sharedPrefs.GetSamplesMigrated() == false && TableStorageService.loggedInCustomer != null)
                {
                    // If that file does not exist, this returns an empty list, so the flag is
                    // still set and the move is not tried again.
                    List<SampleData> samples = LiteDBHelper.GetAllSamplesData(TableStorageService.loggedInCustomer);
                    await DependencyService.Get<ISampleLocalDatasource>().SaveManyAsync(samples);
                    // If the save throws, the flag stays false and the next run of the command
                    // tries again.
                    sharedPrefs.SetSamplesMigrated(true);
                }
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }

        /// <summary>
        /// Reads serial number, firmware, temperatures, lamp and calibration through one device
        /// object on the link; lists them and charts the temperatures.
        /// </summary>
        private async Task ReadDeviceProperties()
        {
            try
            {
                // A null device means nothing is linked; the user is told and no reads are made.
                var device = App.Singleton.CreateMobileMicroNIR();
                if (device == null)
                {
                    // This method runs on a worker thread, so the bound state changes on the main
                    // thread.
                    Device.BeginInvokeOnMainThread(() => DeviceState = ScirResources.notLinkedText);
                    await DisplayAlert(ScirResources.notificationText, ScirResources.notLinkedText, ScirResources.okText);
                    return;
                }
                // The five reads run one after another on the same device object. Any failure goes
                // to the catch, and the console and chart keep their earlier contents.
                string serial = await device.GetFactorySerialNumberAsync();
                string firmware = FirmwareVersionConverter.ToString(await device.GetFirmwareVersionAsync());
                var temperatures = new Temperatures(await device.GetTemperaturesAsync());
                bool lamp = await device.GetLampStateAsync();
                var calibration = new CalibrationInfo(await device.GetCalibrationInfoAsync());

                // The three temperatures feed both the text lines and the chart, so both show the
                // same labels and values.
                var numbers = new Dictionary<string, double>
                {
                    { "Forward °C", temperatures.Forward },
                    { "Board °C", temperatures.Board },
                    { "Detector °C", temperatures.Detector },
                };
                var lines = new List<string> { "S/N: " + serial, "Firmware: " + firmware };
                // For example, 36.456 is shown as "36.46", and 40.0 as "40".
                lines.AddRange(numbers.Select(n => n.Key + ": " + n.Value.ToString("0.##")));
                lines.Add("Lamp: " + LampStateConverter.ToString(lamp));
                lines.Add($"Calibration: {calibration.CalibrationState} W1 {calibration.W1} W2 {calibration.W2} Integration {calibration.NominalIntegrationTime} Saturation {calibration.SaturationThreshold}");
                var pallete = new ColorPallete();
                // Each bar's height is its temperature cast to float, and its colour string from
                // ColorPallete is parsed as an SKColor.
                var entries = numbers.Select(n => new Entry((float)n.Value) { Label = n.Key, ValueLabel = n.Value.ToString("0.##"), Color = SKColor.Parse(pallete.GetRandomColor()) }).ToList();

                // Bound collections and properties are changed here on the main thread, because
                // the code above runs on a Task.Run worker.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Clearing first replaces the last reading instead of appending to it.
                    MessagesConsole.Clear();
                    foreach (var line in lines)
                    {
                        MessagesConsole.Add(line);
                    }
                    Chart = new BarChart { Entries = entries };
                    DeviceState = ScirResources.connectedToText + " " + serial;
                });
            }
            catch (Exception ex)
            {
                // Exceptions are only tracked; the user sees no alert when a read fails.
                App.TrackException(ex);
            }
        }
    }
}
