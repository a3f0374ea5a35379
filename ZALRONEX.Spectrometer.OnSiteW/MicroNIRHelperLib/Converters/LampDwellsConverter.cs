/*
 * Packs the lamp on and off dwell times into one 32-bit value, counted in steps of Quantization.
 * The off count sits in the low 16 bits and the on count in the high 16 bits.
 */
using System;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters
{
    public static class LampDwellsConverter
    {
        private const uint Quantization = 100;   // 100 microseconds

        public static
            uint
            ToMicroNIRFormat(LampDwells dwells)
        {
            // Example: Off 500 and On 1000 pack to 5 | (10 << 16) = 0x000A0005. Division
            // truncates, so an Off of 250 becomes 2 steps and reads back as 200.
            return ((dwells.Off / Quantization) | ((dwells.On / Quantization) << 16));
        }

        public static
            LampDwells
            FromMicroNIRFormat(uint value)
        {
            LampDwells dwells = new LampDwells() { Off = Convert.ToUInt16(value & 0xFFFF) };
            dwells.Off *= Quantization;

            dwells.On = Convert.ToUInt16((value >> 16) & 0xFFFF);
            dwells.On *= Quantization;

            return dwells;
        }
    }
}
