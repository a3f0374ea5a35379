// Stand-in for Syncfusion.Licensing.SyncfusionLicenseProvider: records the key; no key is valid here, so the app runs unlicensed.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static string registeredKey;

        public static void RegisterLicense(string licenseKey)
        {
            registeredKey = licenseKey;
            Console.Error.WriteLine($"Syncfusion license key ({registeredKey?.Length ?? 0} characters) is not valid: running unlicensed.");
        }
    }
}
