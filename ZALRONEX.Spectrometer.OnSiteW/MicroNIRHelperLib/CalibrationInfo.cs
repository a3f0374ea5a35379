using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib
{
    /// <summary>
    /// The device's calibration values, read by position from the 9-value array of GetCalibrationInfoAsync.
    /// </summary>
    public class CalibrationInfo
    {
        public CalibrationInfo(uint[] array)
        {
            W1 = array[0];
            W2 = array[1];
            NominalIntegrationTime = array[2];
            SaturationThreshold = array[7];

            // Unset or erased wavelength endpoints (0 or 0xFFFFFFFF) give no valid range.
            CalibrationState = (W1 == 0 || W2 <= W1) ? CalibrationStates.NotCalibrated : CalibrationStates.Basic;
        }

        public CalibrationStates CalibrationState { get; set; }

        public string SerialNumber { get; set; }

        public string FirmwareVersion { get; set; }

        public uint W1 { get; set; }

        public uint W2 { get; set; }

        public uint NominalIntegrationTime { get; set; }

        public uint SaturationThreshold { get; set; }
    }
}
