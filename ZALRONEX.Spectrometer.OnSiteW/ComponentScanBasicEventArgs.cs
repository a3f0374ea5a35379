/*
 * Carries a component scan's spectra data and wavelength list to event handlers, with an Accept
 * flag that handlers can set.
 */
using System;
using System.Collections.Generic;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;

namespace ZALRONEX.Spectrometer.OnSiteW
{
  public class ComponentScanBasicEventArgs : EventArgs
  {
    #region - Constructors/Destructor -
    /// <summary>
    /// Wraps sd and wavelengths in new objects, so the caller's originals stay apart from what
    /// handlers change; Accept starts true.
    /// </summary>
    public ComponentScanBasicEventArgs(SpectraData sd, List<double> wavelengths)
    {
      ComponentSpectraData = new SpectraData(sd);
      Wavelengths = new List<double>(wavelengths);
      Accept = true;
    }

    /// <summary>
    /// Copies another instance the same way and keeps its Accept value.
    /// </summary>
    public ComponentScanBasicEventArgs(ComponentScanBasicEventArgs original)
    {
      ComponentSpectraData = new SpectraData(original.ComponentSpectraData);
      Wavelengths = new List<double>(original.Wavelengths);
      Accept = original.Accept;
    }
    #endregion

    #region - Public Properties -
    public SpectraData ComponentSpectraData { get; set; }
    public List<double> Wavelengths { get; set; }
    public bool Accept { get; set; }
    #endregion
  }
}
