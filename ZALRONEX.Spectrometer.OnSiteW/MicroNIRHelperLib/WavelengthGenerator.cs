using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib
{
    /// <summary>
    /// The purpose of this class is to determine the wavelengths for a spectral acquisition.  The factory calibration file should contain 
    /// the definitions for 128-pt wavelengths, and the GetSystemInformation should return the ID of the available calibration files. 
    /// </summary>
    public static class WavelengthGenerator
    {
        /// <summary>
        /// Endpoints are in nanometres; STD_W2 is kept at 1676.19999 rather than rounded.
        /// </summary>
        internal const double STD_W1 = 908.1;
        internal const double STD_W2 = 1676.19999;
        internal const double EXT_W1 = 1208.0;
        internal const double EXT_W2 = 2160.5;

        //
        // Product Specifc Wavelengths
        //
        internal const double G1_W1 = 1330.0;
        internal const double G1_W2 = 1450.0;

        internal const double FNDS_W1 = 1360.0;
        internal const double FNDS_W2 = 1430.0;

        /// <summary>
        /// STD_PIXEL_COUNT gives the number of points in the standard lists; NATIVE_PIXEL_COUNT
        /// gives one point per detector pixel.
        /// </summary>
        internal const int STD_PIXEL_COUNT = 125;
        internal const int NATIVE_PIXEL_COUNT = 128;

        public static List<double> StandardWavelengthList(uint id)
        {
            //
            // ID 0 -- Standard Wavelenegth
            // ID 1 -- Factory Wavelengths
            //
            if (id == 0 || id == 1)
            {
                // IDs 0 and 1 give the same range. Any id above 4 throws.
                return WavelengthGenerator.Calculate(
                            WavelengthGenerator.STD_W1, WavelengthGenerator.STD_W2,
                            WavelengthGenerator.STD_PIXEL_COUNT
                            );
            }

            //
            // ID 2 -- Extended Wavelengths
            // 
            else if (id == 2)
            {
                return WavelengthGenerator.Calculate(
                            WavelengthGenerator.EXT_W1, WavelengthGenerator.EXT_W2,
                            WavelengthGenerator.STD_PIXEL_COUNT
                            );
            }

            //
            // ID 3 -- G1 Wavelengths
            // 
            else if (id == 3)
            {
                return WavelengthGenerator.Calculate(
                            WavelengthGenerator.G1_W1, WavelengthGenerator.G1_W2,
                            WavelengthGenerator.STD_PIXEL_COUNT
                            );
            }
            else if (id == 4)
            {
                return WavelengthGenerator.Calculate(
                            WavelengthGenerator.FNDS_W1, WavelengthGenerator.FNDS_W2,
                            WavelengthGenerator.STD_PIXEL_COUNT
                            );
            }
            else
            {
                throw new Exception("Unable to generate Standard Wavelengths.");
            }
        }

        public static List<double> NativeWavelengthList(double w1, double w2)
        {
            return WavelengthGenerator.Calculate(w1, w2, WavelengthGenerator.NATIVE_PIXEL_COUNT);
        }

        public static List<double> NativeWavelengthList(uint w1, uint w2)
        {
            // The inputs are in thousandths of a nanometre; for example, 908100 becomes 908.1.
            return WavelengthGenerator.Calculate(w1/1000.0, w2/1000.0, WavelengthGenerator.NATIVE_PIXEL_COUNT);
        }


        /// <summary>
        /// Provide a set of wavelengths from w1 to w2, inclusive, where the provided count specifies the
        /// number of points resulting in that set.
        /// </summary>
        /// <param name="w1">The smallest wavelength in the range, inclusive.</param>
        /// <param name="w2">The largest wavelength in the range, inclusive.</param>
        /// <param name="count">The number of points in the array, inclusive of w1 and w2.</param>
        /// <returns>List<double> representing wavelengths for this spectral array.</returns>
        internal static List<double>
            Calculate(double w1, double w2, int count)
        {
            List<double> wavelengths = new List<double>();
            // A count of 1 divides by zero here. Example: 908.1 to 1676.19999 over 125 points
            // gives a step of about 6.194.
            double stepSize = ((w2 - w1) / (count - 1));

            wavelengths.Add(w1);
            // Middle points are computed from w1 each time rather than added up step by step, so
            // rounding errors do not build up.
            for (int ix = 1; ix < (count - 1); ++ix)
            {
                double w = wavelengths[0] + ix * stepSize;

                wavelengths.Add(w);
            }

            // w2 is added as given rather than computed, so the last point is exactly w2. With a
            // count below 2, the list still holds both ends.
            wavelengths.Add(w2);

            return wavelengths;
        }
    }
}
