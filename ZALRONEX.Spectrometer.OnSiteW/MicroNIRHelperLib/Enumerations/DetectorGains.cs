namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations
{
    /// <summary>
    /// Enumerates the supported detector gain settings.
    /// </summary>
    public enum DetectorGains : byte
    {
        /// <summary>
        /// Set low gain
        /// </summary>
        Low = 0,
        /// <summary>
        /// Set high gain
        /// </summary>
        High = 1
    }
}
