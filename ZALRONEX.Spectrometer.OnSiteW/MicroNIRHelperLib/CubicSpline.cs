using System.Collections.Generic;
using System.Linq;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib
{
    public static class CubicSpline
    {
        /// <summary>
        /// Natural cubic spline through (nativeWl, values), evaluated at each standard wavelength; points beyond the ends use the end pieces.
        /// </summary>
        public static List<double> StandardizeSpectra(List<double> standardWl, List<double> nativeWl, List<double> values)
        {
            int n = nativeWl.Count;
            double[] h = new double[n - 1], m = new double[n], c = new double[n], d = new double[n];
            for (int i = 0; i < n - 1; i++) h[i] = nativeWl[i + 1] - nativeWl[i];

            // Tridiagonal solve for the second derivatives m, with m[0] = m[n - 1] = 0 at the natural ends.
            for (int i = 1; i < n - 1; i++)
            {
                double r = 6 * ((values[i + 1] - values[i]) / h[i] - (values[i] - values[i - 1]) / h[i - 1]);
                double b = 2 * (h[i - 1] + h[i]) - h[i - 1] * c[i - 1];
                c[i] = h[i] / b;
                d[i] = (r - h[i - 1] * d[i - 1]) / b;
            }
            for (int i = n - 2; i > 0; i--) m[i] = d[i] - c[i] * m[i + 1];

            return standardWl.Select(x =>
            {
                int k = 0;
                while (k < n - 2 && x > nativeWl[k + 1]) k++;
                double a = (nativeWl[k + 1] - x) / h[k], b = (x - nativeWl[k]) / h[k];
                return a * values[k] + b * values[k + 1] + ((a * a * a - a) * m[k] + (b * b * b - b) * m[k + 1]) * h[k] * h[k] / 6;
            }).ToList();
        }
    }
}
