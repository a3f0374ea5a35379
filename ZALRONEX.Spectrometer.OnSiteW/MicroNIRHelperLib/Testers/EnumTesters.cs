/*
 * Tests a flag byte against CompositeCommandFlags in two ways. The "all" test needs every bit of
 * test to be set; the "any" test needs at least one bit in common.
 */
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Testers
{
    public static class EnumTesters
    {
        public static bool IsAllCompositeCommandFlagSet(byte flags, CompositeCommandFlags test)
        {
            CompositeCommandFlags check = (CompositeCommandFlags)flags;

            return check.HasFlag(test);
        }

        public static bool IsAnyCompositeCommandFlagSet(byte flags, CompositeCommandFlags test)
        {
            byte testValue = (byte)test;
            // With test equal to None this always returns false, while HasFlag(None) above always
            // returns true.
            return ((flags & testValue) != 0);
        }
    }
}
