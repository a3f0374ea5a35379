/*
 * Builds a V1 calibration record from a flat legacy memory block. The record takes the given
 * serial number, is marked as not simulated and gets the native pixel count. It then copies the
 * TBNN, TBND and ENWL values exposed by a LegacyMemoryBlock built over the same bytes.
 */
using System;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRCalibrationRecords
{
    public static class Converter
    {
        public static ZALRONEX.Spectrometer.OnSiteW.MicroNIRCalibrationRecords.V1.CalibrationRecord
            FromLegacyTBNBlock(byte[] block, string serialNumber)
        {
            // Simulation is set to false here because the record's own constructor sets it to
            // true. PixelsCount must match the number of TBNN and TBND rows, or Create throws
            // later.
            V1.CalibrationRecord record = new V1.CalibrationRecord()
            {
                SerialNumber = serialNumber,
                Simulation = false,
                PixelsCount = SystemConstants.NumberNativePixels
            };

            ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.LegacyMemoryBlock lmb =
                new ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.LegacyMemoryBlock(block);

            record.TBNN = lmb.TBNN;
            record.TBND = lmb.TBND;
            record.NativeWavelengthList = lmb.ENWL;

            return record;
        }
    }
}
