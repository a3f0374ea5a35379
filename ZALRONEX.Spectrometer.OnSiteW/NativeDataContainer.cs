/*
 * Holds the zero, reference, sample and free-agent scans of a measurement and turns the first
 * three into an absorbance spectrum. Each scan property setter requires 128 raw counts and raises
 * ComponentScanChanged so handlers can veto the scan through e.Accept. If the scan is accepted,
 * the setter stores the current IVirtualScan result beside the scan. The Zero, Reference and
 * Sample setters then call OnDataChanged, which computes absorbance once all three scans, their
 * virtual forms and both wavelength lists are present and consistent, then raises
 * AbsorbanceSpectraChanged. AssignCalibrationRecord supplies the native wavelengths and may
 * replace the virtualizer, while the caller must set StandardWavelengthList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;
using Enumerations = ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW
{
    public class NativeDataContainer
    {
        #region Members
        SpectraData zsd;
        SpectraData rsd;
        SpectraData ssd;
        SpectraData fsd;
        /// <summary>
        /// Virtual forms of zsd, rsd, ssd and fsd from the current virtualizer; each is set when
        /// its scan is accepted and nulled when that scan is set to null.
        /// </summary>
        List<double> vz;
        List<double> vr;
        List<double> vs;
        List<double> vf;
        List<double> nwl;
        List<double> swl;
        /// <summary>
        /// Absorbance on the standard wavelength grid; null until first computed and again after
        /// Zero, Reference or Sample is set to null, while a rejected scan leaves it as it was.
        /// </summary>
        List<double> absorbance;

        /// <summary>
        /// Raw count length every accepted scan must have, and the entry count NativeWavelengthList
        /// needs before absorbance is computed.
        /// </summary>
        const int NativeDataLength = 128;
        /// <summary>
        /// Entry count StandardWavelengthList must have; absorbance has this length after
        /// resampling.
        /// </summary>
        const int StandardizedSpectraLength = 125;
        protected Enumerations.CalibrationStates _cs = Enumerations.CalibrationStates.Basic;
        IVirtualScan virtualizer;

        #endregion Members

        #region Constructors

        public NativeDataContainer()
        {
            CalibrationState = Enumerations.CalibrationStates.Basic;
            // Default virtualizer passes raw counts through as doubles until a calibration record
            // with both tables installs V2.
            virtualizer = new VirtualScan.V1.Virtualizer();
        }

        #endregion Constructors

        internal Enumerations.CalibrationStates CalibrationState
        {
            get { return _cs; }
            set
            {
                _cs = value;
                CalibrationStateChanged?.Invoke(this, new CalibrationStateEventArgs { CalibrationState = value, });
            }
        }
        internal event EventHandler<CalibrationStateEventArgs> CalibrationStateChanged;

        public void AssignCalibrationRecord(string serialNumber, string b64, uint nominalIntegrationTimeUs)
        {
            // A null or empty record changes nothing, including the calibration state.
            if (string.IsNullOrEmpty(b64)) return;

            MicroNIRCalibrationRecords.V1.CalibrationRecord cr = new MicroNIRCalibrationRecords.V1.CalibrationRecord();
            cr.Decode(b64);
            // A mismatch throws before the wavelength list, virtualizer or state is touched.
            if (!cr.SerialNumber.Equals(serialNumber)) throw new Exception("Serial Numbers do not match in Calibration Record");

            NativeWavelengthList = cr.NativeWavelengthList;

            // The V2 virtualizer is used only when the record carries both tables. Otherwise the
            // earlier virtualizer stays in place, so scans keep their raw counts. Scans already
            // stored are virtualized again, so they match the scans that follow.
            if (cr.TBNN != null && cr.TBND != null)
            {
                virtualizer = new VirtualScan.V2.Virtualizer();
                // Scans taken at any other integration time bypass the tables and keep their raw
                // counts.
                virtualizer.NominalIntegrationTimeUs = nominalIntegrationTimeUs;
                ((VirtualScan.V2.Virtualizer)virtualizer).TBNN = cr.TBNN;
                ((VirtualScan.V2.Virtualizer)virtualizer).TBND = cr.TBND;
                if (zsd != null) vz = virtualizer.Calculate(zsd);
                if (rsd != null) vr = virtualizer.Calculate(rsd);
                if (ssd != null) vs = virtualizer.Calculate(ssd);
                if (fsd != null) vf = virtualizer.Calculate(fsd);
            }
            // Runs after every successful decode, whether or not V2 was installed; the setter
            // raises CalibrationStateChanged. Absorbance is not recomputed here, only on the next
            // Zero, Reference or Sample assignment.
            CalibrationState = cr.Simulation ? Enumerations.CalibrationStates.NotCalibrated : Enumerations.CalibrationStates.UsingCalibrationRecord;
        }

        /// <summary>
        /// Routes a scan to the matching property by its ScanType; free-agent scans arrive as
        /// Unknown. A null scan is ignored, and any other type throws.
        /// </summary>
        public void Assign(SpectraData sd)
        {
            if (sd == null) return;
            if (sd.ScanType == Enumerations.ScanType.Sample) { Sample = sd; return;}
            if (sd.ScanType == Enumerations.ScanType.Zero) { Zero = sd; return; }
            if (sd.ScanType == Enumerations.ScanType.Reference) { Reference = sd; return; }
            if (sd.ScanType == Enumerations.ScanType.Unknown) { FreeAgentScan = sd; return; }
            throw new Exception("Illegal ScanType");
        }

        public SpectraData Zero
        {
            get { return zsd; }
            set
            {
                // A rejected non-null scan leaves the stored scan, its virtual scan and absorbance
                // unchanged; only null clears them. vz is set inside OnChangedZeroData before zsd
                // is, so OnDataChanged sees the new pair together.
                if (OnChangedZeroData(value))
                {
                    zsd = value;
                    OnDataChanged();
                }
                else
                {
                    if (value == null)
                    {
                        zsd = null;
                        vz = null;
                        absorbance = null;
                    }
                }
            }
        }
        public SpectraData Reference 
        {
            get { return rsd; }
            set
            {
                if (OnChangedReferenceData(value))
                {
                    rsd = value;
                    OnDataChanged();
                }
                else
                {
                    if (value == null)
                    {
                        rsd = null;
                        vr = null;
                        absorbance = null;
                    }
                }
            }
        }
        public SpectraData Sample
        {
            get { return ssd; }
            set
            {
                if (OnChangedSampleData(value))
                {
                    ssd = value;
                    OnDataChanged();
                }
                else
                {
                    if(value == null)
                    {
                        ssd = null;
                        vs = null;
                        absorbance = null;
                    }
                }
            }
        }
        public SpectraData FreeAgentScan
        {
            get { return fsd; }
            set
            {
                // Unlike the other three scans, a free-agent scan never triggers absorbance, and
                // clearing it leaves absorbance in place.
                if (OnChangedFreeAgentData(value))
                {
                    fsd = value;
                }
                else
                {
                    if (value == null)
                    {
                        fsd = null;
                        vf = null;
                    }
                }

            }
        }

        public List<double> NativeWavelengthList
        {
            get { return nwl; }
            set { nwl = value; }
        }

        /// <summary>
        /// Nothing in this class sets it; absorbance stays null until it holds 125 wavelengths.
        /// </summary>
        public List<double> StandardWavelengthList
        {
            get { return swl; }
            set { swl = value; }
        }

        public List<double> Absorbance
        {
            get { return absorbance; }
            set { absorbance = value; }
        }

        /// <summary>
        /// Replacing the virtualizer here does not re-virtualize stored scans, unlike
        /// AssignCalibrationRecord.
        /// </summary>
        internal IVirtualScan Virtualizer
        {
            get { return virtualizer; }
            set { virtualizer = value; }
        }

        bool OnChangedZeroData(SpectraData sd)
        {
            if (sd == null) return false;
            if (sd.PixelRawCounts == null) return false;
            // Scans of the wrong length are rejected before handlers see them, so
            // ComponentScanChanged is raised only for 128-count scans.
            if (sd.PixelRawCounts.Count != NativeDataLength) return false;

            // The args carry the scan and NativeWavelengthList, which is null before a calibration
            // record is assigned; the virtual scan is computed only if e.Accept is true after
            // handlers run.
            bool ok = OnComponentScanChanged(new ComponentScanBasicEventArgs(sd, NativeWavelengthList));
            if (ok)
                vz = virtualizer.Calculate(sd);

            return ok;
        }

        bool OnChangedReferenceData(SpectraData sd)
        {
            if (sd == null) return false;
            if (sd.PixelRawCounts == null) return false;
            if (sd.PixelRawCounts.Count != NativeDataLength) return false;

            bool ok = OnComponentScanChanged(new ComponentScanBasicEventArgs(sd, NativeWavelengthList));
            if (ok)
                vr = virtualizer.Calculate(sd);

            return ok;
        }


        bool OnChangedSampleData(SpectraData sd)
        {
            if (sd == null) return false;
            if (sd.PixelRawCounts == null) return false;
            if (sd.PixelRawCounts.Count != NativeDataLength) return false;

            bool ok = OnComponentScanChanged(new ComponentScanBasicEventArgs(sd, NativeWavelengthList));
            if (ok)
                vs = virtualizer.Calculate(sd);

            return ok;
        }

        bool OnChangedFreeAgentData(SpectraData sd)
        {
            if (sd == null) return false;
            if (sd.PixelRawCounts == null) return false;
            if (sd.PixelRawCounts.Count != NativeDataLength) return false;

            bool ok = OnComponentScanChanged(new ComponentScanBasicEventArgs(sd, NativeWavelengthList));
            if (ok)
                vf = virtualizer.Calculate(sd);

            return ok;
        }

        void OnDataChanged()
        {
            if (vz == null || vr == null || vs == null) return;     // all virtual scans   
            if (nwl == null || nwl.Count != NativeDataLength) return;     // all native wavelengths
            if (swl == null || swl.Count != StandardizedSpectraLength) return;     // all standard wavelengths

            if (Zero == null || Reference == null || Sample == null) return;                // all scans
            if (Zero.PixelRawCounts == null) return;                // zero raw count list
            if (Reference.PixelRawCounts == null) return;           // reference raw count list
            if (Sample.PixelRawCounts == null) return;              // sample raw count list

            if (Zero.PixelRawCounts.Count != NativeDataLength) return;
            if (Reference.PixelRawCounts.Count != NativeDataLength) return;
            if (Sample.PixelRawCounts.Count != NativeDataLength) return;

            // The properties take a scan of any ScanType when set directly, so a scan in the wrong
            // slot stops the calculation here without an error.
            if (Zero.ScanType != Enumerations.ScanType.Zero) return;
            if (Reference.ScanType != Enumerations.ScanType.Reference) return;
            if (Sample.ScanType != Enumerations.ScanType.Sample) return;

            // All three scans must share integration time and replicate count; otherwise the
            // previous absorbance is kept.
            if (Sample.IntegrationTimeUs != Zero.IntegrationTimeUs) return;
            if (Sample.IntegrationTimeUs != Reference.IntegrationTimeUs) return;
            if (Sample.Replicates != Zero.Replicates) return;
            if (Sample.Replicates != Reference.Replicates) return;

            // Per-pixel ratio (sample − zero) / (reference − zero) in double arithmetic: vs=600,
            // vz=100, vr=1100 gives 500/1000 = 0.5. A pixel whose reference equals its zero yields
            // Infinity or NaN, not an exception.
            Func<int, double> vfunc = (int pixel) => { return ((vs[pixel] - vz[pixel]) / (vr[pixel] - vz[pixel])); };
            List<double> CII = Enumerable.Range(0, NativeDataLength).Select(vfunc).ToList();

            // The 128 native-pixel ratios are resampled onto the 125 standard wavelengths before
            // the log is taken; a resampled 0.5 becomes −log10(0.5) ≈ 0.301.
            List<double> CIII = CubicSpline.StandardizeSpectra(StandardWavelengthList, NativeWavelengthList, CII);
            absorbance = CIII.Select(x => -Math.Log10(x)).ToList();

            AbsorbanceSpectraBasicEventArgs e = new AbsorbanceSpectraBasicEventArgs();
            // Copies keep handlers from altering the stored absorbance or the standard wavelength
            // list.
            e.Absorbance = new List<double>(absorbance);
            e.Wavelengths = new List<double>(StandardWavelengthList);
            OnAbsorbanceSpectraChanged(e);

        }

        public event EventHandler<AbsorbanceSpectraBasicEventArgs> AbsorbanceSpectraChanged;
        protected virtual void OnAbsorbanceSpectraChanged(AbsorbanceSpectraBasicEventArgs e)
        {
            AbsorbanceSpectraChanged?.Invoke(this, e);
        }

        public event EventHandler<ComponentScanBasicEventArgs> ComponentScanChanged;
        /// <summary>
        /// Handlers decide acceptance by setting e.Accept, and the setter checks whatever value it
        /// holds after all handlers return.
        /// </summary>
        protected virtual bool OnComponentScanChanged(ComponentScanBasicEventArgs e)
        {
            ComponentScanChanged?.Invoke(this, e);
            return e.Accept;
        }
    }
}
