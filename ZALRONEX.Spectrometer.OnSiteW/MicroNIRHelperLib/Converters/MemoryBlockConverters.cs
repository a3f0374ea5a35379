using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters
{
    /// <summary>
    /// Converts between one 4096-byte legacy image and 17 fragments of 256 bytes each, holding 254
    /// data bytes plus 2 reserved bytes.
    /// </summary>
    public static class MemoryBlockConverters
    {
        //
        // [OnSiteW-1821] These resulted from analysis of the image written to the 
        //                device.  The legacy MicroNIR was written in several
        //                blocks as a 256-byte maximum block size; each write
        //                was limited to 254 bytes.  The 4096-byte (LegacyBlockSize)
        //                was written as 17 separate blocks.
        //
        public const int LegacyBlockSize = 4096;
        /// <summary>
        /// 16 x 254 = 4064, so the 17th fragment holds the last 32 data bytes.
        /// </summary>
        public const int OnSiteWBlockSize = 256;

        public const int NumberOnSiteWBlocks = 17;

        /// <summary>
        /// The last 2 bytes of each 256-byte fragment are reserved for the CRC.
        /// </summary>
        public const int NumberReservedCRCBytes = 2;

        /// <summary>
        /// The reserved byte is used to pad the OnSiteW blocks so they are 256 bytes longs.
        /// All data blocks are limited to 254-bytes + 2 bytes reserved for the automatically 
        /// calculated CRC data.
        /// </summary>
        private const byte ReservedByte = 0x00;

        /// <summary>
        /// Split a legacy block into 256-byte fragments, each holding up to 254 data bytes.
        /// </summary>
        public static
            List<List<byte>>
            PerformFragmentation(byte[] block)
        {
            // Any other length gives null rather than throwing.
            if (block == null || block.Count() != MemoryBlockConverters.LegacyBlockSize)
            {
                return null;
            }

            var fragments = new List<List<byte>>();

            int iFrom = 0;
            int totalAmount = block.Count();

            for (int ix = 0; ix < MemoryBlockConverters.NumberOnSiteWBlocks; ++ix)
            {
                //
                // 254 is the maxmimum allowed by the device, 256 - 2 bytes for CRC reserved space.
                //
                int amount = 254;

                // This only limits the 17th fragment, which gets the 32 remaining bytes.
                if (totalAmount < amount)
                {
                    amount = totalAmount;
                }

                List<byte> fragment = block
                                            .Skip(iFrom)
                                            .Take(amount)
                                            .ToList();

                // Each fragment is padded with zeros to 256 bytes; the final one gets 224 bytes of
                // padding.
                while (fragment.Count() != OnSiteWBlockSize)
                {
                    fragment.Add(MemoryBlockConverters.ReservedByte);
                }

                fragments.Add(fragment);

                iFrom += amount;
                totalAmount -= amount;
            }

            return fragments;
        }

        // Combine the 256-byte fragments back into a single, flat legacy block.
        public static byte[] CombineFragments(List<List<byte>> fragments)
        {
            // Only the fragment count is checked, not each fragment's length. A fragment shorter
            // than the bytes copied makes BlockCopy throw.
            if (fragments == null || (fragments.Count != MemoryBlockConverters.NumberOnSiteWBlocks))
            {
                return null;
            }

            // The padding and CRC bytes of each fragment are not copied into the result.
            byte[] block = new byte[MemoryBlockConverters.LegacyBlockSize];

            int  destinationIndex      = 0;
            int  remainingBytesInBlock = LegacyBlockSize;

            //
            // There are 17 fragments, 16 have 254 data bytes and the last has 
            // the remaining 32 bytes.
            // 
            const int SourceStart = 0;
            int SourceNBytes = 254;
            for (int ix = 0; ix < MemoryBlockConverters.NumberOnSiteWBlocks; ++ix)
            {
                //
                // Each fragment should be, according to fragmentation procedure, a 256-byte 
                // block.
                //

                byte[] fragment = fragments[ix].ToArray();

                // On the 17th pass, 32 bytes remain, so the copy size drops to 32.
                if (remainingBytesInBlock < SourceNBytes)
                {
                    SourceNBytes = remainingBytesInBlock;
                }

                // Copy the data bytes of this fragment into the legacy block.
                Buffer.BlockCopy(fragment, SourceStart, block, destinationIndex, SourceNBytes);

                destinationIndex += SourceNBytes;
                remainingBytesInBlock -= SourceNBytes;
            }

            return block;
        }
    }
}
