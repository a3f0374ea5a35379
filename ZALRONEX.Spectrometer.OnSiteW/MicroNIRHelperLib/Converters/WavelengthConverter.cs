/*
 * Turns a raw wavelength in thousandths into a double rounded to three decimals, or into text, so
 * 1234567 becomes 1234.567.
 */
using System;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters
{
    public static class WavelengthConverter
    {
        private const double Resolution = 1000.0;

        public static double ToDouble(uint value)
        {
            return Math.Round(((double)value) / WavelengthConverter.Resolution, 3);
        }

        public static string ToString(uint value)
        {
            // The "#" placeholder drops a leading zero, so 500 prints as ".500".
            return WavelengthConverter.ToDouble(value).ToString("#.000");
        }
    }
}
