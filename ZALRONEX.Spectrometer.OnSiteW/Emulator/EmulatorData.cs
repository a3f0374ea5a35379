/*
 * Returns fixed spectrometer packets parsed from constant hex strings, plus helpers that patch
 * individual fields into them. A caller takes a packet from one of the Get methods and passes it
 * through any of the Inject methods. Each Inject method works on a fresh copy and returns it, so
 * the source array is never changed and calls can be chained in any order. Field positions come
 * from the offset constants on SpectraData. Values wider than one byte are written most
 * significant byte first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;

namespace ZALRONEX.Spectrometer.OnSiteW.Emulator
{
    internal static class EmulatorData
    {
        const int ExpectedPacketLength = 288;
        const int PixelCount = 128;

        internal static byte[] GetZeroPacket()
        {
            // Each hyphen-separated token is parsed as one hexadecimal byte, and a new array is
            // built on every call, so a caller may alter the result freely.
            return @"01-35-01-2B-01-29-01-28-01-24-01-25-01-23-01-25-01-23-01-22-01-29-01-23-01-24-01-24-01-27-01-26-01-25-01-24-01-29-01-28-01-25-01-24-01-26-01-29-01-25-01-25-01-29-01-27-01-27-01-28-01-2A-01-29-01-2B-01-28-01-28-01-2B-01-28-01-29-01-29-01-2C-01-2F-01-30-01-2F-01-30-01-31-01-33-01-32-01-2E-01-30-01-32-01-34-01-32-01-34-01-37-01-3A-01-36-01-36-01-39-01-38-01-32-01-3C-01-3B-01-3C-01-3A-01-3F-01-3A-01-3E-01-42-01-44-01-3C-01-43-01-3E-01-48-01-4A-01-4A-01-47-01-4D-01-4B-01-4A-01-4E-01-48-01-4B-01-50-01-4B-01-4C-01-50-01-52-01-51-01-52-01-55-01-56-01-5A-01-54-01-5F-01-5F-01-5A-01-62-01-63-01-5E-01-68-01-63-01-64-01-6C-01-6B-01-6A-01-68-01-6B-01-6B-01-6B-01-68-01-6D-01-69-01-70-01-6A-01-68-01-6E-01-71-01-6F-01-70-01-6E-01-70-01-67-01-66-01-65-01-63-01-61-01-59-01-4D-00-00-00-03-01-EF-00-01-00-00-27-10-00-00-00-05-01-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00"
                .Split(new[] { '-' })
                .Select(x => Byte.Parse(x, NumberStyles.HexNumber))
                    .ToList().ToArray();
        }

        internal static byte[] GetReferencePacket()
        {
            return Parse("0A-3A-07-79-05-C8-04-BD-04-22-03-EB-03-CB-03-C3-03-DB-04-15-04-59-04-83-04-A8-04-CE-04-FE-05-27-05-58-05-92-05-D4-06-15-06-5D-06-A4-06-F1-07-42-07-87-07-CD-08-16-08-56-08-9B-08-E1-09-24-09-69-09-BE-09-FB-0A-50-0A-A9-0A-FD-0B-55-0B-B9-0C-13-0C-86-0C-F2-0D-53-0D-BB-0E-24-0E-94-0F-0E-0F-7A-0F-D8-10-51-10-D1-11-2A-11-83-11-FC-12-6B-12-B4-13-2D-13-AE-14-04-14-7A-15-0B-15-7B-16-0B-16-99-17-0D-17-B1-18-40-18-D9-19-9E-1A-18-1A-DE-1B-80-1C-23-1C-E0-1D-62-1E-0F-1E-8E-1F-54-1F-A8-20-40-20-53-20-98-20-BC-21-3E-21-DC-22-E7-23-A1-24-AA-25-47-26-8E-27-07-28-3A-28-9A-29-B9-2A-04-2B-00-2B-58-2C-1D-2C-98-2D-3D-2D-DB-2E-3B-2F-2E-2F-4E-30-2A-30-57-30-E8-31-7E-31-90-32-45-32-75-32-CA-33-67-33-5D-33-FA-34-21-34-25-34-45-34-0E-34-83-34-2B-31-C4-30-47-2F-6C-2D-E9-2B-98-27-CA-22-FE-00-00-00-04-01-EF-00-01-00-00-27-10-00-00-00-05-02-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00");
        }
        internal static byte[] GetSugarPacket()
        {
            return Parse("02-E0-02-6A-02-29-02-0C-01-FB-02-08-02-11-02-24-02-46-02-83-02-C7-02-F2-03-11-03-2A-03-3D-03-36-03-1E-03-28-03-6D-03-A6-03-CD-03-EB-04-0F-04-3B-04-60-04-8C-04-BC-04-E9-05-1B-05-45-05-79-05-A7-05-E0-06-0D-06-4F-06-95-06-D2-07-15-07-56-07-85-07-A2-07-B3-07-BB-07-AA-07-70-07-4F-07-42-07-1E-07-04-06-E8-06-FE-07-21-07-42-07-95-07-F7-08-59-08-B8-08-F5-09-22-09-63-09-B9-09-DC-0A-19-0A-7A-0A-E9-0B-68-0B-DE-0C-3E-0C-9C-0C-C5-0D-0B-0D-0D-0C-F6-0C-B1-0C-33-0B-C2-0B-5C-0B-1B-0A-F7-0B-32-0B-27-0B-1C-0A-F3-0A-8D-09-CD-08-E3-07-BC-06-99-06-33-06-C4-07-4F-07-A4-07-8C-07-8B-07-64-07-5B-07-55-07-5A-07-61-07-7B-07-8A-07-99-07-C8-07-D9-08-0E-08-29-08-4E-08-63-08-57-08-60-08-61-08-64-08-92-08-B8-09-09-09-60-09-B6-0A-05-0A-50-0A-B4-0A-E8-0A-A6-0A-8D-0A-8B-0A-5C-09-FA-09-23-07-FD-00-00-00-05-01-EF-00-01-00-00-27-10-00-00-00-05-04-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00");
        }

        /// <summary>
        /// Uses the same conversion as GetZeroPacket. A token that is empty or not hex makes
        /// Byte.Parse throw FormatException, so a string must have no leading, trailing or doubled
        /// hyphens.
        /// </summary>
        static byte[] Parse(string data)
        {
            return data.Split(new[] { '-' })
                .Select(x => Byte.Parse(x, NumberStyles.HexNumber))
                .ToArray();
        }

        /// <summary>
        /// These three wrappers only look up a field offset on SpectraData and delegate to
        /// InjectUInt32Value, so they follow its copy and byte-order rules.
        /// </summary>
        internal static byte[] InjectSpectraCounter(byte[] packet, uint spectracounter)
        {
            int offset = SpectraData.OffsetSpectraCounter;
            return InjectUInt32Value(packet, offset, spectracounter);
        }
        internal static byte[] InjectIntegrationTime(byte[] packet, uint itus)
        {
            int offset = SpectraData.OffsetIntegrationTime;
            return InjectUInt32Value(packet, offset, itus);
        }
        internal static byte[] InjectReplicates(byte[] packet, uint replicates)
        {
            int offset = SpectraData.OffsetReplicates;
            return InjectUInt32Value(packet, offset, replicates);
        }

        /// <summary>
        /// Writes value big-endian into the four bytes starting at offset. For example, value
        /// 0x01020304 at offset 10 sets bytes 10 to 13 to 01, 02, 03 and 04. An offset less than
        /// four bytes from the end throws IndexOutOfRangeException.
        /// </summary>
        internal static byte[] InjectUInt32Value(byte[] packet, int offset, uint value)
        {
            // Copying first leaves the caller's array intact, so one base packet can be injected
            // repeatedly.
            byte[] retval = new byte[packet.Length];
            packet.CopyTo(retval, 0);

            // Each mask and shift isolates one byte, most significant first, in the order they are
            // stored below.
            var Byte4 = (byte)((value & 0xFF000000) >> 24);
            var Byte3 = (byte)((value & 0x00FF0000) >> 16);
            var Byte2 = (byte)((value & 0x0000FF00) >> 8);
            var Byte1 = (byte)((value & 0x000000FF));
            retval[offset] = Byte4;
            retval[offset + 1] = Byte3;
            retval[offset + 2] = Byte2;
            retval[offset + 3] = Byte1;
            return retval;
        }

        /// <summary>
        /// Overwrites a single byte at the scan-type offset, and any byte value is stored as given.
        /// </summary>
        internal static byte[] InjectScanType(byte[] packet, byte scantype)
        {
            int offset = SpectraData.OffsetScanType;

            byte[] retval = new byte[packet.Length];
            packet.CopyTo(retval, 0);

            retval[offset] = scantype;
            return retval;
        }

        /// <summary>
        /// The percentage and the flags sit at separate SpectraData offsets. Both are written into
        /// one copy.
        /// </summary>
        internal static byte[] InjectBatteryState(byte[] packet, byte percentage, UInt16 flags)
        {
            byte[] retval = new byte[packet.Length];
            packet.CopyTo(retval, 0);

            var offset = SpectraData.OffsetBatteryPercentage;
            
            retval[offset] = percentage;

            // The high byte is stored first, so flags 0x1234 become 0x12 at the flags offset and
            // 0x34 right after it.
            var hibyte= (byte) ((flags & 0xff00) >> 8);
            var lowbyte= (byte) (flags & 0xff);
            
            offset = SpectraData.OffsetBatteryFlags;
            retval[offset] = hibyte;
            retval[offset + 1] = lowbyte;
            return retval;
        }
    }
}
