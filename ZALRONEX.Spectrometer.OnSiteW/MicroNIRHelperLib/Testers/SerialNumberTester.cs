/*
 * Checks whether text looks like a serial number: "M1-", then one hex digit, then six decimal
 * digits. Null or empty text returns false. Strict mode must match the whole string; otherwise the
 * pattern may appear anywhere inside it.
 */
using System;
using System.Text.RegularExpressions;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Testers
{
    public static class SerialNumberTester
    {
        public static bool
            IsTextOnSiteWSerialNumber(string text, bool strict = true)
        {
            if (String.IsNullOrEmpty(text))
            {
                return false;
            }

            string pattern = "^M1-[0-9a-fA-F]{1}[0-9]{6}$";

            if (!strict)
            {
                pattern = pattern.TrimStart('^').TrimEnd('$');
            }

            return Regex.IsMatch(text, pattern);
        }
    }
}
