/*
 * Two numeric helpers: a dot product of two lists taken pair by pair, and a list of evenly spaced
 * points from w1 to w2. The two endpoints are added directly, not computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALRONEX.Spectrometer.OnSiteW.MathHelpers
{
    public static class Math
    {
        public static
            double
            InnerDotProduct(List<double> x , List<double> y)
        {
            // Zip stops at the shorter list, so extra elements of the longer list are ignored, and
            // two empty lists give 0.
            return x
                    .Zip(y, (a, b) => (a * b))
                    .Sum();
        }

        public static List<double> LinearSpace(double w1, double w2, double N)
        {
            List<double> points = new List<double>();
            points.Add(w1);

            // Example: w1=0, w2=10, N=3 gives a loop that adds only 5, so the result is [0, 5,
            // 10]. Any N of 2 or less still yields the two endpoints.
            for (int ix = 1; ix < (N-1); ++ix)
            {
                double point = w1 + ix * (w2 - w1) / (N-1);

                points.Add(point);
            }

            points.Add(w2);

            return points;

        }
    }
}
