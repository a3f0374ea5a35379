/*
 * Maps ScanType values to and from the scan-type byte in acquisition packets, and to display
 * names. Zero and Reference use bytes 1 and 2, and Sample uses 4. Every other value maps to 0 or
 * to Unknown, so byte 3 reads as Unknown.
 */
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters
{

    public static class ScanTypeConverter
    {
        
        public static byte ToByte(ScanType scantype)
        {
            // These are pulled from the old code, with scan IDs of:
            // 0-unknown
            // 1-zero
            // 2-reference
            // 3-sample
            if (scantype == ScanType.Sample) // 3
                return 4; // Updated for SpectraData
            else if (scantype == ScanType.Zero)
                return (1);
            else if (scantype == ScanType.Reference)
                return (2);

            return (0);
        }

        /// <summary>
        /// Must stay the inverse of ToByte for the three known types, because
        /// SpectraData.ForceScanType writes ToByte's result and parses it back through this method.
        /// </summary>
        public static ScanType FromByte(byte scantype)
        {
            if (scantype == 4) // 3, but updated for SpectraData
                return ScanType.Sample;
            else if (scantype == 1)
                return ScanType.Zero;
            else if (scantype == 2)
                return ScanType.Reference;

            return ScanType.Unknown;
        }

        public static string ToString(ScanType scantype)
        {
            if (scantype == ScanType.Sample) // 3
                return ( "Sample" );
            else if (scantype == ScanType.Zero)
                return ( "Zero" );
            else if (scantype == ScanType.Reference)
                return ( "Reference" );

            return "Unknown";
        }
    }
}
