/*
 * Packs a date into a 32-bit value: the year in the upper 16 bits, the month in the next byte and
 * the day in the lowest byte. It can unpack that value to a DateTime and format it as yyyy-MM-dd
 * text. A packed value of zero means undefined: it unpacks to 1 January 2000 and prints as "Not
 * Defined".
 */
using System;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters
{
    public static class DateConverter
    {
        public static uint ToMicroNIRFormat(uint year, uint month, uint day)
        {
            // Day and month are only checked against upper bounds, while the year must lie between
            // 2015 and 3000 inclusive.
            if (day > 31)
            {
                throw new ArgumentException("Invalid 'day'.");
            }

            if (month > 12)
            {
                throw new ArgumentException("Invalid 'month'.");
            }

            if (year < 2015 || year > 3000)
            {
                throw new ArgumentException("Invalid 'year'.");
            }

            // YYYYYYYY YYYYYYYY MMMMMMMM DDDDDDDD -- The bits stored in the uint
            //       Year        |  Month |  Day
            return (((year << 16)) + ((month << 8)) + (day));
        }

        public static uint ToMicroNIRFormat(DateTime date)
        {
            return ToMicroNIRFormat((uint)date.Year, (uint)date.Month, (uint)date.Day);
        }

        public static DateTime FromMicroNIRFormat(uint value)
        {
            if (value == 0)
            {
                return new DateTime(2000, 01, 01);
            }

            // Example: 2016-03-09 packs to (2016<<16)+(3<<8)+9 = 0x07E00309, and these shifts
            // recover 2016, 3 and 9.
            int year = (int)((value >> 16) & 0xFFFF);
            int month = (int)((value >> 8) & 0xFF);
            int day = (int)((value >> 0) & 0xFF);

            // DateTime throws ArgumentOutOfRangeException when the unpacked month or day does not
            // form a real date.
            return new DateTime(year, month, day); 
        }

        public static string DateText(uint value)
        {
            if (value == 0)
            {
                return "Not Defined";
            }

            var date = DateConverter.FromMicroNIRFormat(value);

            return date.Year.ToString("D4") + "-" + date.Month.ToString("D2") + "-" + date.Day.ToString("D2");
        }
    }
}
