/*
 * Byte-sized bit flags where each option owns one bit, so settings combine, e.g. LampsOn|AutoZero
 * = 5.
 */
using System;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations
{
    [Flags]
    public enum CompositeCommandFlags : byte
    {
        None = 0,
        LampsOn = 1,
        AutonomousMode = 2,
        AutoZero = 4,
        AutonomousTimer = 8,
        DynamicLampControl = 16
    }
}
