using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib
{
    /// <summary>
    /// The 4096-byte legacy image as 2-byte little-endian signed values: TBNN (128 rows of 7) from byte 0, TBND from
    /// byte 1792, ENWL (128 wavelengths) from byte 3584; the rest is unused. An erased image (all 0xFF) holds none.
    /// </summary>
    public class LegacyMemoryBlock
    {
        const int Rows = 128, Coefficients = 7;

        public LegacyMemoryBlock(byte[] block)
        {
            if (block.All(b => b == 0xFF)) return;

            TBNN = Table(block, 0);
            TBND = Table(block, Rows * Coefficients * 2);
            ENWL = Values(block, Rows * Coefficients * 4, Rows);
        }

        public List<List<double>> TBNN { get; }

        public List<List<double>> TBND { get; }

        public List<double> ENWL { get; }

        static List<List<double>> Table(byte[] block, int offset)
        {
            return Enumerable.Range(0, Rows).Select(r => Values(block, offset + r * Coefficients * 2, Coefficients)).ToList();
        }

        static List<double> Values(byte[] block, int offset, int count)
        {
            return Enumerable.Range(0, count).Select(i => (double)BitConverter.ToInt16(block, offset + 2 * i)).ToList();
        }
    }
}
