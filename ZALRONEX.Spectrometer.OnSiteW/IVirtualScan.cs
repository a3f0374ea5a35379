/*
 * Internal contract that turns SpectraData into a list of doubles, with a settable nominal
 * integration time.
 */
using System.Collections.Generic;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;

namespace ZALRONEX.Spectrometer.OnSiteW
{
    internal interface IVirtualScan
    {
        List<double> Calculate(SpectraData sd);
        uint NominalIntegrationTimeUs { get; set; }
    }
}
