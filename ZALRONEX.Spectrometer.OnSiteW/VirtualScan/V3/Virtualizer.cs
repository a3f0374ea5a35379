/*
 * Declares a virtualizer holding three-level TBNITN and TBNITD tables and a nominal integration
 * time; its Calculate throws NotImplementedException for every scan.
 */
using System;
using System.Collections.Generic;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;
using ZALRONEX.Spectrometer.OnSiteW.MathHelpers;

namespace ZALRONEX.Spectrometer.OnSiteW.VirtualScan.V3
{
    class Virtualizer : IVirtualScan
    {
        public List<List<List<double>>> TBNITN { get; set; }
        public List<List<List<double>>> TBNITD { get; set; }

        public uint NominalIntegrationTimeUs { get; set; }

        public List<double> Calculate(SpectraData sd)
        {
            throw new NotImplementedException("V3 Virtualizer");
        }
    }
}
