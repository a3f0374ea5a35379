namespace ZALRONEX.Spectrometer.OnSiteW
{
    /*
     Bit 0 is LAMPS Feature
     Bit 1 is GAINS Feature
     Bit 2 is USB transport
     Bit 3 is Bluetooth transport
    */
    /// <summary>
    /// Class definition for describing the capabilities of the spectrometer
    /// </summary>
    public class OperationFlagInformation
    {
        public OperationFlagInformation()
        {

        }

        /// <summary>
        /// Each capability is true only when its mask bit is set. For example, 0x0005 gives Lamps
        /// and IsUSB.
        /// </summary>
        public OperationFlagInformation(uint flags)
        {
            Lamps = (flags & LampsMask) == LampsMask;
            Gain = (flags & GainMask) == GainMask;
            IsUSB = (flags & USBMask) == USBMask;
            IsBluetooth = (flags & BTMask) == BTMask;
        }

        /// <summary>
        /// True if the hardware supports controlling Lamps during a scan mode
        /// </summary>
        public bool Lamps { get; set; }

        public bool IsBluetooth { get; set; }

        public bool IsUSB { get; set; }

        public bool Gain { get; set; }

        static uint LampsMask = 0x0001;
        static uint GainMask = 0x0002;
        static uint USBMask = 0x0004;
        static uint BTMask = 0x0008;
    }

}
