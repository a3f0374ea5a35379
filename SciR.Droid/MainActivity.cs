/*
 * Starts the Android app: it records itself as the current activity, starts Xamarin.Forms,
 * registers the platform and storage services in DependencyService, then loads the shared App. The
 * services are registered before LoadApplication, so App and its pages can resolve them. When a
 * picked document comes back, OnActivityResult passes its URI to FileCopyService.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using SciR.Classes;
using SciR.Classes.Service;
using SciR.Droid.Service;
using SciR.SecStorage;
using SciR.Services;
using SciR.SharedPreferences;
using SciR.SqliteDatabase;
using SciR.SqliteDatabase.LocalDatasource;
using Xamarin.Forms;
using ZALRONEX.Spectrometer.OnSiteW.Bluetooth;
using ZALRONEX.Spectrometer.OnSiteW.Bluetooth.Droid;

namespace SciR.Droid
{
    /// <summary>
    /// Screen size and orientation changes are handled by the running activity instead of
    /// restarting it, so the Forms app keeps its state on rotation.
    /// </summary>
    [Activity(Label = "SciR", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// The running activity; the platform services start pickers and viewers through it.
        /// </summary>
        internal static MainActivity CurrentActivity { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // This is set before any service runs, because SaveAndroid starts its viewer through
            // CurrentActivity.
            CurrentActivity = this;
            Forms.Init(this, savedInstanceState);

            DependencyService.Register<IBluetoothManager, AndroidBluetoothManager>();
            DependencyService.Register<IFileCopyService, FileCopyService>();
            // DbContext's constructor resolves IHelper to find its file path, so IHelper must be
            // registered before DbContext is first fetched.
            DependencyService.Register<IHelper, Helper>();
            DependencyService.Register<ISave, SaveAndroid>();
            DependencyService.Register<IQrCodeScanningService, QrCodeScanningService>();
            // DbContext, the migration flags and CostumerSecStor are registered without an
            // interface, so callers fetch them by their own type.
            DependencyService.Register<DbContext>();
            DependencyService.Register<ISampleLocalDatasource, SampleLocalDatasource>();
            DependencyService.Register<IApplicationLocalDatasource, ApplicationLocalDatasource>();
            DependencyService.Register<DbMigrationSharedPreferences>();
            DependencyService.Register<CostumerSecStor>();

            LoadApplication(new App());
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // 13 is the request code of FileCopyService's document picker.
            if (requestCode == 13 && resultCode == Result.Ok)
                FileCopyService.CopyLastGivenPathToDir(data.Data);
        }
    }
}
