/*
 * Compares firmware version strings by their UInt32 conversion to decide whether a minimum version
 * is met.
 */
using System;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;

namespace ZALRONEX.Spectrometer.OnSiteW.Firmware
{
    public static class CompareFirmwareVersions
    {
        public static int Compare(string a, string b)
        {
            // The operands are reversed, so the result is positive when b exceeds a. IsSupported
            // is therefore true when actual is at least min.
            return FirmwareVersionConverter.ToUInt32(b).CompareTo(FirmwareVersionConverter.ToUInt32(a));
        }
        public static bool IsSupported(string min, string actual)
        {
            return Compare(min, actual) >= 0;
        }
    }

}
