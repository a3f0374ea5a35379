/*
 * Event data that reports a single calibration state value to handlers.
 */
using System;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW
{
  public class CalibrationStateEventArgs : EventArgs
  {
    public CalibrationStates CalibrationState { get; set; }
  }
}
