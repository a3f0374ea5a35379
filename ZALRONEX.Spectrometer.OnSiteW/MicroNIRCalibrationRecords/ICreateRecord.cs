/*
 * Contract for objects that hold a calibration record's pixel count, serial number, native
 * wavelengths and two nested tables, and produce a string through Create.
 */
using System;
using System.Collections.Generic;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRCalibrationRecords
{
    internal interface ICreateRecord
    {
        #region properties

        int Version { get; }

        int PixelsCount { get; set; }

        string SerialNumber { get; set; }

        List<double> NativeWavelengthList { get; set; }

        List<List<double>> TBNN { get; set; }

        List<List<double>> TBND { get; set; }

        #endregion

        #region functions

        string Create();

        #endregion
    }
}
