namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib
{
    /// <summary>
    /// Lamp on and off dwell times, in microseconds.
    /// </summary>
    public class LampDwells
    {
        public uint On { get; set; }

        public uint Off { get; set; }
    }
}
