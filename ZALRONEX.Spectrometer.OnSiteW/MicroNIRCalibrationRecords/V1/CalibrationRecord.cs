/*
 * A V1 calibration record that converts to and from text in which each line is one base-64 field.
 * Create writes, in order, the version, the simulation flag, the pixel count, the UTF-8 serial
 * number, one line per TBNN row, one line per TBND row, and then the native wavelength list.
 * Decode reads the lines back in exactly that order, so the two methods must change together.
 * Numbers use BitConverter's byte order on the running machine, and each double list becomes its
 * elements' 8-byte values joined together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRCalibrationRecords.V1
{
    public class CalibrationRecord : ICreateRecord
    {
        protected int pxc = SystemConstants.NumberNativePixels;

        public CalibrationRecord()
        {
            // A parameterless construction marks the record as simulated.
            // Converter.FromLegacyTBNBlock sets this back to false.
            this.Simulation = true;
        }

        #region ICreateRecord members
        public List<double> NativeWavelengthList
        {
            get; set;
        }

        public int Version
        {
            // Fixed at 1. Decode rejects text whose first line holds a greater version.
            get { return 1; }
        }

        public int PixelsCount
        {
            get { return pxc; }
            set { pxc = value; }
        }

        public string SerialNumber
        {
            get; set;
        }

        public List<List<double>> TBNN
        {
            get; set;
        }

        public List<List<double>> TBND
        {
            get; set;
        }

        public bool Simulation
        {
            get; set;
        }

        public string Create()
        {
            // TBNN and TBND must each have exactly PixelsCount rows, because Decode reads back
            // PixelsCount lines for each. The row lengths and NativeWavelengthList are not
            // checked.
            if (this.TBNN.Count != this.PixelsCount)
            {
                throw new ArgumentException("Incorrect length of TBNN.");
            }

            if (this.TBND.Count != this.PixelsCount)
            {
                throw new ArgumentException("Incorrect length of TBND.");
            }
            int NumberPixels = this.PixelsCount;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Convert.ToBase64String(BitConverter.GetBytes(Version)));
            // BitConverter turns the bool into a single byte, so this line decodes back to one
            // byte.
            sb.AppendLine(Convert.ToBase64String(BitConverter.GetBytes(Simulation)));
            sb.AppendLine(Convert.ToBase64String(BitConverter.GetBytes(PixelsCount)));
            sb.AppendLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(SerialNumber)));

            // Encode TBNN, TBND lists

            for (int i = 0; i < NumberPixels; i++)
            {
                sb.AppendLine(EncodeBase64(TBNN[i]));
            }

            for (int i = 0; i < NumberPixels; i++)
            {
                sb.AppendLine(EncodeBase64(TBND[i]));
            }

            // The whole wavelength list goes on one line, whatever its length.
            sb.AppendLine(EncodeBase64(NativeWavelengthList));

            return sb.ToString();
        }

        public void Decode(string b64)
        {
            int cursor = 0;
            string current;

            // Splitting on both CR and LF accepts either line-ending style that AppendLine may
            // have written.
            var parts = b64.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            current = parts[cursor++]; // Need to compare to latest version
            // Only a version newer than this class is rejected; equal or older versions are read
            // with the V1 layout.
            if (BitConverter.ToInt32(Convert.FromBase64String(current), 0) > Version)
            {
                throw new Exception("Versioning error");
            }

            current = parts[cursor++];
            Simulation = BitConverter.ToBoolean(Convert.FromBase64String(current), 0);
            current = parts[cursor++];
            PixelsCount = BitConverter.ToInt32(Convert.FromBase64String(current), 0);
            current = parts[cursor++];
            byte[] barray = Convert.FromBase64String(current);
            SerialNumber = Encoding.UTF8.GetString(barray, 0, barray.Length);

            TBNN = new List<List<double>>();
            for (int i = 0; i < PixelsCount; i++)
            {
                current = parts[cursor++];
                TBNN.Add(DecodeBase64(current));
            }

            TBND = new List<List<double>>();
            for (int i = 0; i < PixelsCount; i++)
            {
                current = parts[cursor++];
                TBND.Add(DecodeBase64(current));
            }

            current = parts[cursor++];
            NativeWavelengthList = DecodeBase64(current);
        }
        #endregion

        #region Private Data for Base64 encoding

        /// <summary>
        /// Each double adds 8 bytes, so a 3-element list becomes 24 bytes, which is a 32-character
        /// base-64 line.
        /// </summary>
        private static string EncodeBase64(List<double> list)
        {
            List<byte> blist = new List<byte>();
            foreach (double d in list)
            {
                blist.AddRange(BitConverter.GetBytes(d));
            }

            return (Convert.ToBase64String(blist.ToArray()));
        }

        private static List<double> DecodeBase64(string b64)
        {
            byte[] arr = Convert.FromBase64String(b64);
            // Integer division drops any trailing bytes that do not fill a whole double.
            int numDoubles = arr.Length / sizeof(double);
            List<double> list = new List<double>();
            for (int i = 0; i < numDoubles; i++)
            {
                // each double occupies exactly sizeof(double) bytes
                list.Add(BitConverter.ToDouble(arr, i * sizeof(double)));
            }
            return list;
        }

        #endregion
    }
}
