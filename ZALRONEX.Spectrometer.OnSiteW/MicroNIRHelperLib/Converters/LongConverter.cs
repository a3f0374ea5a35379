/*
 * Joins two 32-bit halves into a 64-bit value, hi in the upper half and lo in the lower, so hi 1
 * and lo 2 give 4294967298.
 */
namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters
{
    public static class LongConverter
    {
        public static long FromUInt(uint hi, uint lo)
        {
            return ((((long)hi << 32)) + (long)lo);
        }
    }
}
