/*
 * Turns four boolean acquisition options into the CompositeCommandFlags bit set. It starts from
 * None and ORs in one flag for each true argument. The same value is also offered as a single
 * byte.
 */
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters
{
    public static class CompositeFlagConverter
    {
        public static
            CompositeCommandFlags
            ToFlag(bool lampOn, bool autonomousMode, bool autozero, bool timer)
        {
            // Starting from None means four false arguments return None. Flags combine
            // independently, so lampOn and timer together give LampsOn | AutonomousTimer.
            CompositeCommandFlags flags = CompositeCommandFlags.None;

            if (lampOn)
            {
                flags |= CompositeCommandFlags.LampsOn;
            }

            if (autonomousMode)
            {
                flags |= CompositeCommandFlags.AutonomousMode;
            }

            if (autozero)
            {
                flags |= CompositeCommandFlags.AutoZero;
            }

            if (timer)
            {
                flags |= CompositeCommandFlags.AutonomousTimer;
            }

            return flags;
        }

        public static
            byte
            ToFlagByte(bool lampOn, bool autonomousMode, bool autozero, bool timer)
        {
            // The cast keeps only the low eight bits of the enum value.
            return (byte)ToFlag(lampOn, autonomousMode, autozero, timer);
        }
    }
}
