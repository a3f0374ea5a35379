namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations
{
    /// <summary>
    /// Enumerates the additional scaling computations the application
    /// may use to adjust the data to improve the results.
    /// </summary>
    public enum CalibrationStates
    {
        /// <summary>
        /// No scaling applied.
        /// </summary>
        NotCalibrated,
        /// <summary>
        /// Apply basic scaling.
        /// </summary>
        Basic,
        /// <summary>
        /// Apply calibration records scaling.
        /// </summary>
        UsingCalibrationRecord,

        /// <summary>
        /// Apply simualted spectrum scaling.
        /// </summary>
        Simulated
    }
}
