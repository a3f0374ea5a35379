namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations
{
    /// <summary>
    /// Enumerates the supported communications transport types.
    /// </summary>
    public enum TransportType
    {
        /// <summary>
        /// The Emulator communications transport.
        /// </summary>
        Emulator = 0,
        /// <summary>
        /// The USB communications transport.
        /// </summary>
        USB = 1,
        /// <summary>
        /// The BLE communications transport.
        /// </summary>
        BLE = 2
    }
}
