using System;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib
{
    /// <summary>
    /// Decodes the FlagBits word of a SpectraData packet. Only bits 0 to 2 are read; all other bits
    /// are ignored.
    /// </summary>
    public class SpectraDataFlagBits
    {
        // Bit 0 -- Lamp
        // 0 = ON
        private const int LampBit = 0;
        // Bit 1 -- Gain
        // 0 = Low
        // 1 = High
        private const int GainBit = 1;
        // Bit 2 -- Emulation
        // 0 = No Emulation
        // 1 = Emulation Data
        private const int EmulationBit = 2;

        /// <summary>
        /// Each mask has one bit set, so IsBitSet is true only when that single bit is 1.
        /// </summary>
        private const UInt16 LampMask = (UInt16)(1 << SpectraDataFlagBits.LampBit);
        private const UInt16 GainMask = (UInt16)(1 << SpectraDataFlagBits.GainBit);
        private const UInt16 EmulationMask = (UInt16)(1 << SpectraDataFlagBits.EmulationBit);

        /// <summary>
        /// Ctor expects all zeros (lamps off, low gain, emulation off)
        /// </summary>
        public SpectraDataFlagBits()
        {
            // With no flags given, the lamp is reported Off. A zero word passed to the other
            // constructor reports the lamp On, because that bit is inverted.
            Lamps = MobileMicroNIRSpectrometer.LampStates.Off;
            Gain = DetectorGains.Low;
            Emulation = false;
        }

        /// <summary>
        /// Ctor for paramterized instances
        /// </summary>
        /// <param name="flags">a two-byte field, bit encoded</param>
        public SpectraDataFlagBits(UInt16 flags)
        {
            //
            // Lamps is REVERSED where if the bit is 1, the lamp is OFF
            //
            Lamps = IsBitSet(flags, SpectraDataFlagBits.LampMask) ? MobileMicroNIRSpectrometer.LampStates.Off : 
                                        MobileMicroNIRSpectrometer.LampStates.On;

            // A clear bit maps to Low gain and a set bit to High.
            Gain = IsBitSet(flags, SpectraDataFlagBits.GainMask) ? DetectorGains.High : DetectorGains.Low;

            Emulation = IsBitSet(flags, SpectraDataFlagBits.EmulationMask);
        }

        private bool
            IsBitSet(UInt16 flags, UInt16 mask)
        {
            // Comparing with mask, not with nonzero, means that for multi-bit masks every bit must
            // be set.
            return ((flags & mask) == mask);
        }

        public MobileMicroNIRSpectrometer.LampStates Lamps { get; set; }

        public DetectorGains Gain { get; set; }

        public bool Emulation { get; set; }
    }
}
