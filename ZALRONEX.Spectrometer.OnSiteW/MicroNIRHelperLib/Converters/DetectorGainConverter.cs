/*
 * Handles the detector gain byte. ToString shows 1 as HIGH, 0 as LOW and any other value as
 * Unknown. ToByte and ToEnum are plain casts between the byte and DetectorGains.
 */
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters
{
    /// <summary>
    /// The enumeration DetectorGains is better served being generated from the underlying protocol byte.
    /// </summary>
    public static class DetectorGainConverter
    {
        public static string ToString(byte gain)
        {
            switch (gain)
            {
                case 1:
                    return "HIGH";
                case 0:
                    return "LOW";
                default:
                    return "Unknown";
            }
        }

        public static byte ToByte(DetectorGains gain)
        {
            return (byte)gain;
        }

        /// <summary>
        /// The cast does no checking, so a byte that matches no defined member gives an unnamed
        /// DetectorGains value, not an exception.
        /// </summary>
        public static DetectorGains ToEnum(byte gain)
        {
            return (DetectorGains)gain;
        }
    }
}
