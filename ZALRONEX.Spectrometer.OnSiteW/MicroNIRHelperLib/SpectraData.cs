using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib
{
    // [OnSiteW-2366]

    /// <summary>
    ///  A SpectraData is the packet received from the device representing parsable data from a requested acquisition.
    ///  In it's native form the type is a 288 byte packet of bytes.  It is often order in order to perform operations
    ///  on the data, such as storing it in a DB, or performing some normalization on it, or exploring it intellegently 
    ///  instead of blindly.  To such end, this class can be used as the base class for other SpectraData types; for example,
    ///  SpectraData_v1 might define a version 1 format of the packet; SpectraData_v2 might define a successive version 2 of the
    ///  packet.
    ///  
    ///  The constructor of SpectraData takes a List<byte>, and will parse this incoming list into appropriate segments, and 
    ///  store the information as public properties.
    ///  
    ///  To support rehydration for serialization, a copy constructor is provided which takes an existing SpectraData and 
    ///  deep copies it.
    ///  
    ///  A ToString method is provided which will comma delimit all the properties and return the string.
    ///  
    ///  A copy of the raw data can be accessed by the public property called 'RawBytes' which will return a new List<byte>, of 
    ///  the raw data, for outside user.
    ///  
    /// </summary>
    [Serializable]
    public class SpectraData
    {
        /// <summary>
        /// The packet is 128 big-endian 16-bit pixel counts (bytes 0 to 255) followed by the header
        /// fields at the offsets below, 288 bytes in all.
        /// </summary>
        public static readonly int PacketSize          = 288;
        public static readonly int PixelCount          = 128;

        //
        // Byte offsets into the packet for storing a discrete portion of data
        //
        internal static readonly int OffsetSpectraCounter   = 256;
        /// <summary>
        /// Each offset must match the width its reader uses: 4 bytes for counters and times, 2 for
        /// temperature and flags, 1 for scan type and battery percentage.
        /// </summary>
        internal static readonly int OffsetTemperature      = 260;
        internal static readonly int OffsetFlagBits         = 262;
        internal static readonly int OffsetIntegrationTime  = 264;
        internal static readonly int OffsetReplicates       = 268;
        internal static readonly int OffsetScanType         = 272;
        internal static readonly int OffsetBatteryPercentage = 273;
        internal static readonly int OffsetBatteryFlags     = 274;
        internal static readonly int OffsetSystemTickCounter = 276;

        /// <summary>
        /// Class def for Spectra Data.  The encapsulated byte packet.
        /// </summary>
        internal List<byte> rawdata;

        /// <summary>
        /// Deny default constructor
        /// </summary>
        protected
            SpectraData()
        {
        }

        /// <summary>
        /// Ctor for rehydration or for a user with a list of bytes
        /// </summary>
        /// <param name="bytes"></param>
        public
            SpectraData(byte[] bytes)
        {
            // The message text is passed as the parameter name, because this overload of
            // ArgumentNullException takes a parameter name.
            if (bytes == null)
            {
                throw new ArgumentNullException("The byte[] cannot be 'null'.");
            }

            // ToList makes a new list, so later changes to the caller's array do not reach this
            // packet.
            this.Initialize(bytes.ToList());
        }

        public
            SpectraData(List<byte> bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("The List<byte> cannot be 'null'.");
            }

            // The caller's list is stored without copying, so changing it afterwards changes
            // RawBytes but not the properties already unpacked.
            this.Initialize(bytes);
        }

        /// <summary>
        ///  Copy constructor to be used for rehydration
        /// </summary>
        /// <param name="sd"></param>
        public
            SpectraData(SpectraData sd)
        {
            // A null argument throws NullReferenceException here rather than
            // ArgumentNullException. Copying the list keeps the two instances independent.
            var _rawdata = new List<byte>(sd.rawdata);

            this.Initialize(_rawdata);
        }

        /// <summary>
        /// Encapsulate initialization functionality to be used by all constructors.
        /// </summary>
        /// <param name="bytes">Bytes to initialize this object</param>
        private void Initialize(List<byte> bytes)
        {
            // Every offset below assumes exactly 288 bytes; any other length is rejected before
            // anything is read.
            if (bytes.Count != SpectraData.PacketSize)
            {
                throw new ArgumentException("The packet size is not correct.");
            }

            rawdata = bytes;

            //
            // Unpack the packet into the fields segments.
            //
            SpectraCounter = this.UInt32BytePacker(SpectraData.OffsetSpectraCounter);

            // Only the low 13 bits of this 16-bit field are used by ConvertTemperature; the top 3
            // bits are masked off.
            ushort rawTemperature =
                        this.UInt16BytePacker(SpectraData.OffsetTemperature);

            Temperature = SpectraData.ConvertTemperature(rawTemperature);

            FlagBits = this.UInt16BytePacker(SpectraData.OffsetFlagBits);

            IntegrationTimeUs =
                        this.UInt32BytePacker(SpectraData.OffsetIntegrationTime);

            Replicates =
                        this.UInt32BytePacker(SpectraData.OffsetReplicates);

            // Byte values other than 1, 2 and 4 become ScanType.Unknown.
            byte _scanType =
                        rawdata[SpectraData.OffsetScanType];

            ScanType =
                        ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters.ScanTypeConverter.FromByte(_scanType);

            BatteryChargePercentage =
                        rawdata[SpectraData.OffsetBatteryPercentage];

            BatteryFlags =
                        UInt16BytePacker(SpectraData.OffsetBatteryFlags);

            SystemTickCounter = 
                        UInt32BytePacker(SpectraData.OffsetSystemTickCounter);

            PixelRawCounts = new List<uint>();

            // ix is a byte offset, so the loop reads 128 pixels from bytes 0 to 255 in steps of
            // two.
            for (int ix = 0; ix < (SpectraData.PixelCount * 2); ix += 2)
            {
                uint pixelcounts =
                        Convert.ToUInt32(this.UInt16BytePacker(ix));

                PixelRawCounts.Add(pixelcounts);
            }
        }

        //
        // Properties
        //

        public List<byte> RawBytes
        {
            // A new list is returned on each call, so callers cannot alter rawdata through it.
            get { return new List<byte>(rawdata); }
        }

        /// <summary>
        /// Gets the raw pixel counts at this 'spectra'
        /// </summary>
        public List<uint> PixelRawCounts { get; protected set; }

        /// <summary>
        /// gets the 'spectra number'.
        /// </summary>
        public uint SpectraCounter { get; protected set; }

        /// <summary>
        /// Gets the temperature of the device.
        /// </summary>
        public double Temperature { get; protected set; }

        /// <summary>
        /// Gets the bit-encoded flags for flag bits.
        /// </summary>
        public UInt16 FlagBits { get; protected set; }

        /// <summary>
        /// Gets the integration time in microseconds.
        /// </summary>
        public uint IntegrationTimeUs { get; protected set; }

        /// <summary>
        /// Gets the number of replicates.
        /// </summary>
        public uint Replicates { get; protected set; }

        /// <summary>
        /// Gets the type of the scan.
        /// </summary>
        public ScanType ScanType { get; protected set; }

        /// <summary>
        /// Gets the battery charge percentage.
        /// </summary>
        public UInt16 BatteryChargePercentage { get; protected set; }

        /// <summary>
        /// Gets the battery flags.
        /// </summary>
        public UInt16 BatteryFlags { get; protected set; }

        /// <summary>
        /// SystemTickCounter is unpacked but left out of ToString and ToStringHeader.
        /// </summary>
        public uint SystemTickCounter { get; protected set; }
        
        //
        // Private functions for internal bit packing of raw packet.
        //

        /// <summary>
        /// Unpack a big-endian, 4-byte field at designated offset
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        internal uint UInt32BytePacker(int offset)
        {
            byte b0 = this.rawdata[offset + 0];
            byte b1 = this.rawdata[offset + 1];
            byte b2 = this.rawdata[offset + 2];
            byte b3 = this.rawdata[offset + 3];

            // The shifts are done as int; b0 at 0x80 or above makes the sum negative, and the uint
            // cast gives back the intended bit pattern.
            return (uint)((b0 << 24) + (b1 << 16) + (b2 << 8) + (b3));
        }

        /// <summary>
        /// Unpack a big-endian, 2-byte field at designated offset
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        internal ushort UInt16BytePacker(int offset)
        {
            byte b0 = this.rawdata[offset + 0];
            byte b1 = this.rawdata[offset + 1];

            // The largest value, 0xFF << 8 plus 0xFF, is 65535, so Convert.ToUInt16 cannot
            // overflow.
            return Convert.ToUInt16((b0 << 8) + (b1));
        }

        /// <summary>
        /// Internal routine to handle temperature conversion from counts to true value (^C).
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static double ConvertTemperature(uint value)
        {
            //
            // 13 Bits are used to encode temperature
            // Bit 12 is the signed Bit
            // 
            // 16 counts per 1.0C

            uint BIT13 = 0x2000; // 1 << 13 = 0x2000
            // Bit 12 is the sign bit of the 13-bit two's-complement value.
            uint BIT12 = BIT13 >> 1;  // 0x1000
            uint MASK  = BIT13 - 1;

            //
            // Mask the packet down to 13-bits as desired
            //
            value &= MASK;

            //
            // Check if the value is negative; if it is, then we need to scale appropriately
            // to achieve the correct '(negative) temperature.
            //
            if ((value & BIT12) == BIT12)  // negative number
            {
                // Subtracting 2^13 sign-extends the value. Example: 0x1FF0 = 8176, and (8176 -
                // 8192) / 16 = -1.0 C.
                return ((double)value - (double)BIT13) / 16.0; 
            }

            // Example: 0x0190 = 400 counts gives 400 / 16 = 25.0 C.
            return (double)value / 16.0;
        }

        /// <summary>
        /// Create a string comma-delimited representation of this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(SpectraCounter);
            sb.Append(",");

            sb.Append(string.Join(",", PixelRawCounts));
            sb.Append(",");

            // Invariant culture keeps the decimal point a '.', so it cannot be mistaken for the
            // comma separator. With "#.0000", a value below 1 has no leading digit, so 0.5 prints
            // as ".5000".
            sb.Append(Temperature.ToString("#.0000", System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(",");

            // With the four-digit hex format, 0x0005 prints as "0x0005", so every row has the same
            // width.
            sb.AppendFormat("0x{0:X4},", FlagBits);
            sb.AppendFormat("{0},", IntegrationTimeUs);
            sb.AppendFormat("{0},", Replicates);
            sb.AppendFormat("{0},", ScanTypeConverter.ToString(ScanType));
            sb.AppendFormat("{0},", BatteryChargePercentage);
            sb.AppendFormat("0x{0:X4},", BatteryFlags);

            //
            // Truncate the last comma, since a spreadsheet would
            // create a phantom column.
            // 
            int lastComma = sb.Length - 1;
            // Each field above ends with a comma, so the last character is always a comma, and
            // cutting it keeps the column count equal to the header's.
            sb.Length = lastComma;
            
            return sb.ToString();
        }

        /// <summary>
        /// provide a copy of the string header for this packet
        /// </summary>
        /// <returns></returns>
        public static string ToStringHeader()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("SpectraCounter,");
            // One column per pixel, so that header and data columns line up.
            sb.Append(string.Join(",", Enumerable.Range(1, PixelCount).Select(x => "Pixel " + x)));
            sb.Append(",");
            // Field order must match ToString exactly. SystemTickCounter is not in either.
            sb.Append("Temperature,FlagBits,IntegrationTimeUs,Replicates,ScanType,BatteryPercentage,BatteryFlags");
            
            return sb.ToString();
        }

        public static SpectraData
            ForceScanType(SpectraData sd, ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations.ScanType st)
        {
            // The collection initializer's index setter changes one byte in the copied list; then
            // the whole packet is parsed again, so all properties are rebuilt from the changed
            // bytes.
            return new SpectraData( 
                    new List<byte>(sd.rawdata) { [SpectraData.OffsetScanType] = ScanTypeConverter.ToByte(st) }
                );
        }
    }
}
