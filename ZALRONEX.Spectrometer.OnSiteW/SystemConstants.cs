namespace ZALRONEX.Spectrometer.OnSiteW
{
    public static class SystemConstants
    {
        //---------------------------------------------------
        //Constatn definitons (see documents regarding WmRs)
        public const uint QualificationStatusLength         =   4;               //bytes
        public const uint OperationInfoLength               =   8;               //bytes
        public const uint SystemInfoLength                  =   8;               //bytes
        public const uint CalibrationInfoLength             =   9;               //bytes
        //-----------------------------------------------------
        //Memory startigng adresses for house keeping records
        public const uint NonVolatileMemoryBlockSize            = 256;            // blocksize is 256 Bytes
        /// <summary>
        /// Blocks run from 0 to 511; 512 is the count, so no block id may equal it. At 256 bytes
        /// each that gives 131072 bytes in all.
        /// </summary>
        public const uint NonVolatileMemoryBlockCount           = 512;            // block naming from 0 to 512
        public const uint NonVolatileMemoryBlockIdHouse         =   0;            // Block Zero
        public const uint NonVolatileMemoryStartBlockIdGeneral  =   1;
        /// <summary>
        /// The two OEM blocks are the last two ids, so general records starting at block 1 must
        /// stay below 510.
        /// </summary>
        public const uint NonVolatileMemoryBlockIdOEM1          = 510;            // block naming from 0 to 512
        public const uint NonVolatileMemoryBlockIdOEM2          = 511;            // OEM Parameter
        /// <summary>
        /// Matches "M1-" plus one hex digit and six decimal digits, ten characters in total.
        /// </summary>
        public const string  OnSiteWSerialNumberRegexPattern    = @"^M1-[0-9a-fA-F]{1}[0-9]{6}$";
        //USB VID PID definition
        public const ushort VID                                 = 0x0403;
        public const ushort PID                                 = 0x6015;
        //Undefined Date and Time
        public const uint UndefinedDateTime = 0;
        //Min Nomial Integration Time Threshold
        public const uint NominalIntegrationThreshold = 50000;    // 50ms(50,000us)
        public const double MaxW1 = 908.1;
        public const double MinW2 = 1676.2;
        public const int NumberStandardPixels = 125;
        /// <summary>
        /// The native count is three more than the standard count of 125.
        /// </summary>
        public const int NumberNativePixels = 128;
    }


}
