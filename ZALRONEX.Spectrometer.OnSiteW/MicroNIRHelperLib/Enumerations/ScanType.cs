namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations
{
    /// <summary>
    /// Enumerates the supported scan types.
    /// </summary>
    public enum ScanType
    {
        /// <summary>
        /// Unknown (unset) scan type.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Dark scan - used for correcting for any ambient light present
        /// while the lamps are off.
        /// </summary>
        Zero = 1,
        /// <summary>
        /// Reference scan - a measurement of the reference tile to compare
        /// the sample measurement against.
        /// </summary>
        Reference = 2,
        /// <summary>
        /// Sample Scan - a measurement of an unknown target.
        /// </summary>
        Sample = 3
    }
}
