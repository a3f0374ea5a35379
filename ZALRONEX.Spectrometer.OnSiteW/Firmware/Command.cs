namespace ZALRONEX.Spectrometer.OnSiteW.Firmware
{
    /// <summary>
    /// Command codes sent to the spectrometer firmware, one byte each. The fields are static but
    /// not readonly, so any code in the assembly could reassign a code at run time. Values are
    /// unique but not in declaration order: the 0x56 to 0x5D block sits after 0x70.
    /// </summary>
    internal static class Command
    {
        /// <summary>
        /// Despite its name and comment, this is the 0x21 code; reading the lamp state goes through
        /// QUERY_LAMP_STATE (0x41).
        /// </summary>
        public static byte SET_LAMP_STATE = 0x21; // Gets lamp state (lamp is turned on and off by scanning)
        public static byte ACQUIRE_SPECTRA = 0x22; // Initiates spectra collection
        public static byte ABORT_ACQUISITION = 0x23; // Aborts current scan
        public static byte EMULATOR_MODE = 0x24; // Disable and enable emulator mode
        public static byte RESEND_LAST_SCAN = 0x25; // Resend last scan again (regardless of state)
        public static byte STORE_DATA = 0x26; // Write factory data to flash
        public static byte COMPOSITE_COMMAND = 0x27; // Combine many commands into a single command
        public static byte BATTERY_RESET = 0x28; // Activate SoC state machine to reset the battery.
        /// <summary>
        /// Integration times travel in 10 µs units, so 1 ms is sent as 100.
        /// </summary>
        public static byte INTEGRATION_TIME = 0x31; // Specifies the desired integration time in 10 μs.
        public static byte NOMINAL_INTEGRATION_TIME = 0x32; // Specifies the desired nominal integration time in 10 μs
        public static byte REPLICATES = 0x33; // Specifies the desired number of replicates
        public static byte LAMP_VOLTAGE = 0x34; // Specifies the desired lamp power level<sup>†</sup>
        public static byte DETECTOR_GAIN = 0x35; // Specifies the desired detector gain level<sup>†</sup>
        public static byte WAVELENGTH_FIRST_PIXEL = 0x36; // Specifies the desired wavelength of the <em>first</em> pixel (in units of nm)
        public static byte WAVELENGTH_LAST_PIXEL = 0x37; // Specifies the desired wavelength of the last pixel (in units of nm)
        public static byte NUMBER_OF_PIXELS = 0x38; // Specifies the desired number of pixels
        public static byte HARDWARE_VERSION_DETECTOR = 0x39; // Specifies the hardware version number of the micro spectrometer module
        public static byte HARDWARE_VERSION_TRANSPORT = 0x3A; // Specifies the hardware version number of the USB board
        /// <summary>
        /// The serial number is split over two 32-bit properties; the full value is SERIAL_NUMBER_1
        /// in the upper half and SERIAL_NUMBER_0 in the lower half.
        /// </summary>
        public static byte SERIAL_NUMBER_0 = 0x3B; // Specifies the lower 32 bits of the microMicro serial number
        public static byte SERIAL_NUMBER_1 = 0x3C; // Specifies the upper 32 bits of the nanoMicro serial number
        /// <summary>
        /// Kept so that 0x3D stays reserved and is not reused for another command.
        /// </summary>
        public static byte SERIAL_NUMBER_2 = 0x3D; // <font color="red">removed</font>
        public static byte SOFTWARE_COMPATIBILITY = 0x3E; // Python embedded Linux SWL compatible firmware version
        public static byte DEBUG_PROPERTIES = 0x3F; // Specifies a number of debug properties.<sup>*</sup>
        public static byte LIFETIME_SCAN_COUNTER = 0x40; // Specifies the number of scans completed over the lifetime of the device
        public static byte QUERY_LAMP_STATE = 0x41; // Gets whether the lamp is ON or OFF
        /// <summary>
        /// The same code is used with SET and with GET, and the meaning depends on which Property
        /// byte goes with it.
        /// </summary>
        public static byte STATE = 0x42; // Serves two purposes. SET_STATE may be used to abort an active scan. GET_STATE returns the microMicro's current state.<sup>†</sup>
        public static byte GET_TEMPERATURE = 0x43; // Returns the micro-spectrometer's temperature sensors<sup>†</sup>
        public static byte SPECTRA_COUNTER = 0x44; // Return the scan counter of the currently buffered spectrum
        public static byte MODEL_IDENTIFIER = 0x45; // Specifies the microMicro model
        public static byte ERROR_LOG = 0x46;
        public static byte FIRMWARE_PART_NUMBER = 0x47; // Specifies the firmware part number
        public static byte FIRMWARE_VERSION_NUMBER = 0x48; // Specifies the firmware version number
        public static byte FACTORY_SERIAL_NUMBER = 0x49; // Specifies the serial number written in the factory after final calibration test
        /// <summary>
        /// The build date is four fields in the order day, date, month, year.
        /// </summary>
        public static byte MANUFACTURING_BUILD_DATE = 0x4A; // Specifies the date the detector module was assembled [DAY|DATE|MONTH|YEAR]
        public static byte CALIBRATION_DATE = 0x4B; // Specifies the date the microMicro was calibrated
        public static byte FIRMWARE_COMPILER_BUILD_DATE = 0x4C; // Specifies the date the main programmed firmware was built
        public static byte TRANSPORT_SPECIFIC_CONFIGURATION = 0x4D; // A transport-specific configuration byte.  For USB transport, this byte specifies if and how long to suspend the ADC when the lamps are OFF
        public static byte CALIBRATION_INFO = 0x4E; // A character identifier indicating the calibration scheme of the microMicro. /X/ for expert mode generic sensor data and /C/ for consumer mode custom sensor data and /G/ for consumer mode generic sensor data.
        public static byte PING = 0x4F; // Use for latency/performance tests (no flash operations)
        public static byte SCANDATA_PACKET = 0x50; // Scan data packet.
        /// <summary>
        /// The four OQPQ codes each carry one byte of the same statistic, from first (0x51) to
        /// fourth (0x54).
        /// </summary>
        public static byte OQPQ_0 = 0x51; // SCANDATA_PACKET performance stats; queue direction OQ:PQ (first byte)
        public static byte OQPQ_1 = 0x52; // SCANDATA_PACKET performance stats; queue direction OQ:PQ (second byte)
        public static byte OQPQ_2 = 0x53; // SCANDATA_PACKET performance stats; queue direction OQ:PQ (third byte)
        public static byte OQPQ_3 = 0x54; // SCANDATA_PACKET performance stats; queue direction OQ:PQ (fourth byte)
        public static byte COMPILER_FLAGS = 0x55; // Compiler flags

        /// <summary>
        /// Battery commands occupy 0x60 to 0x63.
        /// </summary>
        public static byte BATTERY_SOC = 0x60; // This command returns the battery state of charge
        public static byte BATTERY_CYCLECOUNT = 0x61; // This command returns the battery cycle count
        public static byte BATTERY_COMMAND = 0x62; // This commands interface the BQ40z50 Command Space
        public static byte BATTERY_CONTROL = 0x63; // This commands interface the BQ40z50 Control Space

        public static byte RGBLED = 0x70; // Set RGB LED color and blink behavior

        /// <summary>
        /// A threshold given in counts below the saturation level, so a larger value triggers the
        /// alert further below saturation.
        /// </summary>
        public static byte SATURATION_THRESHOLD = 0x56; // Value (uint8, in counts) below the sensor saturation level required to trigger saturation LED alert.
        /// <summary>
        /// The value counts 128 µs steps, so a value of 4 means 512 µs.
        /// </summary>
        public static byte TIMER_INTERVAL = 0x71; // Value (uint8, in microseconds) in 128 microsecond steps. Only used in Virtual Wire mode.
        public static byte SOFTWARE_RESET = 0x76;

        public static byte PSOC_ID = 0x57; // PSOC5 ID number
        public static byte SWL_ID = 0x58; // SWL ID number

        public static byte OPINFO = 0x59; // Software operatonal data
        public static byte TIMESTAMP = 0x5A; // Timestamp where the scan was acquired
        public static byte USBTOBLE_ROLLOVER = 0x5B; // Write/Read: take a spectrum or request the rollover count
        public static byte SYSTEMINFO = 0x5C; // Returns Operational system information, appended at the end of the spectra packet
        /// <summary>
        /// One dwell is applied after each of the three lamp assertions: ON, CALON and OFF.
        /// </summary>
        public static byte LAMP_DWELLS = 0x5D; // SCHEDULE LAMP_DWELLS - number of milliseconds to wait after each lamp state assertion. There are 3 lamp assertions, ON, CALON, OFF
    }

}
