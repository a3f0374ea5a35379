/*
 * Virtualizer that copies a scan's raw pixel counts into doubles with no correction; its
 * NominalIntegrationTimeUs is stored but never read here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;

namespace ZALRONEX.Spectrometer.OnSiteW.VirtualScan.V1
{
    class Virtualizer : IVirtualScan
    {
        public List<double> Calculate(SpectraData sd)
        {
            return sd.PixelRawCounts.Select(x => Convert.ToDouble(x)).ToList();
        }
        public uint NominalIntegrationTimeUs { get; set; }   // DEFINED TO COMPLY WITH INTERFACE
    }
}
