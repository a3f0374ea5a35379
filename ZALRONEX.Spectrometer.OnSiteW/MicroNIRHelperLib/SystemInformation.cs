using System;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib
{
    /// <summary>
    /// Class representing the system information array, which holds the time stamp and the PSoC ID.
    /// Neither are used exhaustively yet, and are save for future uses and to prevent
    /// people from making assumptions about hard coded array index accesses.
    /// </summary>
    public class SystemInformation
    {
        /// <summary>
        /// A zero stamp decodes as 1 January 2000 through DateConverter's special case.
        /// </summary>
        public SystemInformation()
        {
            TimeStamp = DateConverter.FromMicroNIRFormat(0);
            PSoCID = 0;
        }

        public SystemInformation(uint[] array)
        {
            // The array must hold at least three entries: the date in [0], then the low and high
            // halves of the ID in [1] and [2].
            TimeStamp = DateConverter.FromMicroNIRFormat(array[0]);

            // array[2] is passed as the high word and array[1] as the low word.
            PSoCID = LongConverter.FromUInt(array[2], array[1]);
        }

        public long PSoCID { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
