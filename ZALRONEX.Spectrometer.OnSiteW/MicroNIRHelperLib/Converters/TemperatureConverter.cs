namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters
{
    /// <summary>
    /// Functions that take an unsigned raw count value and return double representations
    /// of that temperature. The class is a clearing house of sorts for data conversions.
    /// </summary>
    public static class TemperatureConverter
    {
        /// <summary>
        /// Computes the temperature resulting from the raw counts reading
        /// in the TemperatureFlir
        /// </summary>
        /// <param name="counts">Raw temperature counts</param>
        /// <returns>TemperatureFlir as C </returns>
        public static double FLIR(uint counts)
        {
            // FLIR counts use the same 13-bit encoding as Board counts.
            return TemperatureConverter.Board(counts);
        }


        /// <summary>
        /// Computes the temperature resulting from raw count reading
        /// in the TemperatureBoard
        /// </summary>
        /// <param name="counts">Raw temperature counts</param>
        /// <returns>TemperatureBoard as C</returns>
        public static double Board(uint counts)
        {
            //
            // 13 Bits are used to encode temperature
            // Bit 12 is the signed Bit
            // 
            // 16 counts per 1.0C

            uint BIT13 = 0x2000; // 1 << 13 = 0x2000
            // Bit 12 is the sign bit of the 13-bit value, at 16 counts per degree C.
            uint BIT12 = BIT13 >> 1;  // 0x1000
            uint MASK = BIT13 - 1;

            //
            // Mask the packet down to 13-bits as desired
            //
            counts &= MASK;

            //
            // Check if the value is negative; if it is, then we need to scale appropriately
            // to achieve the correct '(negative) temperature.
            //
            if ((counts & BIT12) == BIT12)  // negative number
            {
                // Example: 0x1FF0 = 8176, and (8176 - 8192) / 16 = -1.0 C. The top three bits of
                // counts are ignored.
                return ((double)counts - (double)BIT13) / 16.0;
            }

            return (double)counts / 16.0;
        }


        /// <summary>
        /// Computes the temperature resulting from raw count reading
        /// in the TemperatureDetector
        /// </summary>
        /// <param name="counts">Raw temperature counts</param>
        /// <returns>TemperatureDetector as C</returns>
        public static double Detector(uint counts)
        {
            // Not available yet
            return (0.0);
        }
    }
}
