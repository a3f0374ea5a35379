/*
 * Converts firmware versions between a packed 32-bit value and dotted "major.minor.patch" text. In
 * the packed value, major takes the upper 16 bits, and minor and patch take one byte each.
 */
using System;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters
{
    public static class FirmwareVersionConverter
    {
        public static
            string ToString(uint value)
        {
            // Example: 0x00020105 prints as 2.1.5.
            return  (string.Format("{0}.{1}.{2}", (value >> 16) & 0xFFFF, (value >> 8) & 0xFF, (value >> 0) & 0xFF));
        }

        public static
            uint ToUInt32(string value)
        {
            string[] splitVersion = value.Split('.');

            if (splitVersion.Length != 3)
            {
                throw new ArgumentException("Firmware Version is badly formatted.");
            }

            // Convert.ToUInt16 and Convert.ToByte throw on parts that are not numbers or are out
            // of range, so "1.256.0" fails instead of wrapping.
            return 
                (((uint)Convert.ToUInt16(splitVersion[0])) << 16) | 
                ((uint) Convert.ToByte(splitVersion[1]) << 8) | 
                ((uint) Convert.ToByte(splitVersion[2]));
        }
    }
}
