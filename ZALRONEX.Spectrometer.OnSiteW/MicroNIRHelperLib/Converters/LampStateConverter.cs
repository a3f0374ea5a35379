using System;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters
{
    /// <summary>
    /// Converter for LampStates, that converts from their native "boolean" representation to an 
    /// enumerated value.
    /// </summary>
    public static class LampStateConverter
    {
        /// <summary>
        /// False means OFF and true means ON.
        /// </summary>
        public static string ToString(bool state)
        {
            if (!state)
            {
                return "OFF";
            }

            return "ON";
        }

        public static MobileMicroNIRSpectrometer.LampStates ToLampState(bool state)
        {
            if (!state)
            {
                return MobileMicroNIRSpectrometer.LampStates.Off;
            }

            return MobileMicroNIRSpectrometer.LampStates.On;
        }
    }
}
