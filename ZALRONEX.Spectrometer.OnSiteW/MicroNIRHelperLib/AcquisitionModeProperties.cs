/*
 * Sorts a spectrometer acquisition mode into overlapping groups by comparing the wrapped mode with
 * fixed lists of enum values. The groups are autonomous, one-shot, on-demand, timer, auto-zero and
 * lamp behaviour. Instance methods read the private mode, which only the constructors assign. Each
 * static overload wraps its argument in a new instance and calls the instance method of the same
 * name, so both forms give the same answer. IsModeLampsON builds on IsDynamicLampControlMode, so
 * the lamp tests must stay consistent with each other.
 */
namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib
{
    /// <summary>
    /// Some parameters are relevant only to specific modes of operation
    /// </summary>
    public class AcquisitionModeProperties
    {
        public AcquisitionModeProperties()
        {
            AcquisitionMode = MobileMicroNIRSpectrometer.AcquisitionModes.Stop;
        }

        /// <summary>
        /// The given mode is stored as is, with no check that it belongs to any group; a mode that
        /// no list names simply reports false from the list-based tests.
        /// </summary>
        public AcquisitionModeProperties(MobileMicroNIRSpectrometer.AcquisitionModes mode)
        {
            AcquisitionMode = mode;
        }

        /// <summary>
        /// A parameterless instance reports the Stop mode, which fails every classification except
        /// dynamic lamp control.
        /// </summary>
        private MobileMicroNIRSpectrometer.AcquisitionModes AcquisitionMode { get; set; }

        public bool IsAutonomous()
        {
            // Seven modes count as autonomous, and SampleTimer is one of them, so every mode that
            // passes IsAutonomousTimerMode also passes this test. None of these seven appears in
            // the one-shot or on-demand lists.
            return this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleAutonomous ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleAutoZero ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ZeroAutonomous ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ReferenceAutonomous ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.FreeAgentAutonomous ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleAutonomousStaticLamps ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleTimer;
        }

        public bool IsOneShot()
        {
            // The four one-shot modes appear in neither the autonomous nor the on-demand list, so
            // a one-shot mode reports false from both of those tests.
            return this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ZeroOneShot ||
                   this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ZeroOneShotLampsOff ||
                   this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ReferenceOneShot ||
                   this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleOneShot;
        }

        public bool IsOnDemandAcquisitionMode()
        {
            // All eleven on-demand modes are listed here, including the LampsOff and StaticLamps
            // variants, so lamp behaviour has no effect on this test.
            return this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ZeroOnDemand ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ZeroOnDemandLampsOff ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ReferenceOnDemand ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleOnDemand ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleAutoZeroOnDemand ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.FreeAgentOnDemand ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.FreeAgentOnDemandLampsOFF ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.FreeAgentOnDemandStaticLamps ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ZeroOnDemandStaticLamps ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ReferenceOnDemandStaticLamps ||
                    this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleOnDemandStaticLamps;
        }

        /// <summary>
        /// Static-lamp modes always report false; among the dynamic modes, only the explicit
        /// LampsOff variants are false.
        /// </summary>
        public bool IsModeLampsON()
        {
            // Static-lamp modes are filtered out first, so the LampsOff checks below only ever see
            // dynamic modes.
            if (!this.IsDynamicLampControlMode())
                return false;

            if (this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ZeroOnDemandLampsOff)
                return false;

            if (this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ZeroOneShotLampsOff)
                return false;

            if (this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.FreeAgentOnDemandLampsOFF)
                return false;

            // Any mode not matched above reaches this line and reports lamps on. Stop is one
            // example: it is not a static-lamp mode and not a LampsOff mode.
            return true;
        }

        public bool IsAutonomousTimerMode()
        {
            if (this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleTimer)
                return true;

            return false;
        }

        public bool IsAutoZeroMode()
        {
            // Auto-zero spans both styles of acquisition: SampleAutoZero is in the autonomous list
            // and SampleAutoZeroOnDemand is in the on-demand list.
            if (this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleAutoZero)
                return true;

            if (this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleAutoZeroOnDemand)
                return true;

            return false;
        }

        /// <summary>
        /// Dynamic lamp control is the default. Only the five StaticLamps modes are excluded.
        /// </summary>
        public bool IsDynamicLampControlMode()
        {
            // Four of the excluded modes are on-demand modes. SampleAutonomousStaticLamps is
            // autonomous, so it passes IsAutonomous but fails here and in IsModeLampsON.
            if (this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.FreeAgentOnDemandStaticLamps)
                return false;

            if (this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ZeroOnDemandStaticLamps)
                return false;

            if (this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.ReferenceOnDemandStaticLamps)
                return false;

            if (this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleOnDemandStaticLamps)
                return false;

            if (this.AcquisitionMode == MobileMicroNIRSpectrometer.AcquisitionModes.SampleAutonomousStaticLamps)
                return false;

            return true;
        }

        public static bool IsAutonomous(MobileMicroNIRSpectrometer.AcquisitionModes mode)
        {
            // Each static call builds a short-lived instance, so the static and instance answers
            // cannot drift apart.
            AcquisitionModeProperties amp = new AcquisitionModeProperties(mode);
            return amp.IsAutonomous();
        }

        /// <summary>
        /// One-shot modes count as autonomous only when includeOneShot is set.
        /// </summary>
        public static bool IsAutonomous(MobileMicroNIRSpectrometer.AcquisitionModes mode, bool includeOneShot)
        {
            AcquisitionModeProperties amp = new AcquisitionModeProperties(mode);
            // An autonomous mode returns true whatever includeOneShot is. For example, ZeroOneShot
            // gives true when includeOneShot is true and false when it is false, and
            // SampleOnDemand gives false either way.
            bool retVal = amp.IsAutonomous();
            if (retVal)
                return retVal;
            if (includeOneShot)
                return amp.IsOneShot();
            return false;
        }

        public static bool IsOneShot(MobileMicroNIRSpectrometer.AcquisitionModes mode)
        {
            AcquisitionModeProperties amp = new AcquisitionModeProperties(mode);
            return amp.IsOneShot();
        }

        public static bool IsOnDemandAcquisitionMode(MobileMicroNIRSpectrometer.AcquisitionModes mode)
        {
            AcquisitionModeProperties amp = new AcquisitionModeProperties(mode);
            return amp.IsOnDemandAcquisitionMode();
        }

        public static bool IsAutonomousTimerMode(MobileMicroNIRSpectrometer.AcquisitionModes mode)
        {
            AcquisitionModeProperties amp = new AcquisitionModeProperties(mode);
            return amp.IsAutonomousTimerMode();
        }

        public static bool IsAutoZeroMode(MobileMicroNIRSpectrometer.AcquisitionModes mode)
        {
            AcquisitionModeProperties amp = new AcquisitionModeProperties(mode);
            return amp.IsAutoZeroMode();
        }

        public static bool IsModeLampsON(MobileMicroNIRSpectrometer.AcquisitionModes mode)
        {
            AcquisitionModeProperties amp = new AcquisitionModeProperties(mode);
            return amp.IsModeLampsON();
        }

        public static bool IsDynamicLampControlMode(MobileMicroNIRSpectrometer.AcquisitionModes mode)
        {
            AcquisitionModeProperties amp = new AcquisitionModeProperties(mode);
            return amp.IsDynamicLampControlMode();
        }
    }
}
