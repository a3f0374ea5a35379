using System.Linq;

namespace ZALRONEX.Spectrometer.OnSiteW.Firmware
{
    /// <summary>
    /// Direction byte sent with a Command code: GET (1) reads a property and SET (0) writes one.
    /// </summary>
    internal static class Property
    {
        /// <summary>
        /// Reading value from microSpect
        /// </summary>
        public static byte GET = 0x01;
        /// <summary>
        /// Writing data to microSpect
        /// </summary>
        public static byte SET = 0x00;
    }

}
