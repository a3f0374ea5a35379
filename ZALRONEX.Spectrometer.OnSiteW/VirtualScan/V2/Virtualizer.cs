/*
 * Corrects each pixel for temperature by subtracting a sixth-degree polynomial in sd.Temperature,
 * built from that pixel's TBNN row, from the count. The difference is then divided by the
 * polynomial from its TBND row. Scans whose integration time differs from NominalIntegrationTimeUs
 * are returned as raw counts instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRONEX.Spectrometer.OnSiteW.VirtualScan;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;

namespace ZALRONEX.Spectrometer.OnSiteW.VirtualScan.V2
{
    class Virtualizer : IVirtualScan
    {
        public List<List<double>> TBNN { get; set; }
        public List<List<double>> TBND { get; set; }
        public uint NominalIntegrationTimeUs { get; set; }   // Stored as microseconds

        internal List<double> TT { get; set; }

        public List<double> Calculate(SpectraData sd)
        {
            if (NominalIntegrationTimeUs != sd.IntegrationTimeUs)
            {
                return sd.PixelRawCounts.Select(x => Convert.ToDouble(x)).ToList();
            }

            TT = TTerms(sd.Temperature);

            List<double> VVVlist = new List<double>();
            for (int ix = 0; ix < sd.PixelRawCounts.Count; ix++)
            {
                double VVV = ZALRONEX.Spectrometer.OnSiteW.MathHelpers.Math.InnerDotProduct(TBNN[ix], TT);
                double VID = ZALRONEX.Spectrometer.OnSiteW.MathHelpers.Math.InnerDotProduct(TBND[ix], TT);
                double vlm = (Convert.ToDouble(sd.PixelRawCounts[ix]) - VVV) / VID;
                VVVlist.Add(vlm);
            }

            return VVVlist; 
        }

        private List<double> TTerms(double t)
        {
            // Powers run from t^6 down to 1, so row coefficients are matched highest power first;
            // t = 2 gives [64, 32, 16, 8, 4, 2, 1].
            return new double[] { Math.Pow(t, 6) , Math.Pow(t, 5),Math.Pow(t, 4),Math.Pow(t, 3),Math.Pow(t, 2),t,1 }.ToList();
        }

    }
}
