/*
 * Carries an absorbance spectrum in event notifications as two parallel lists of doubles:
 * absorbance values and their wavelengths.
 */
using System;
using System.Collections.Generic;

namespace ZALRONEX.Spectrometer.OnSiteW
{
  public class AbsorbanceSpectraBasicEventArgs : EventArgs
  {
    #region - Constructors/Destructor -
    public AbsorbanceSpectraBasicEventArgs()
    {
      Absorbance = new List<double>();
      Wavelengths = new List<double>();
    }

    /// <summary>
    /// Builds new lists from e's lists, so later edits to either list on one instance do not show
    /// in the other.
    /// </summary>
    public AbsorbanceSpectraBasicEventArgs(AbsorbanceSpectraBasicEventArgs e)
    {
      Absorbance = new List<double>(e.Absorbance);
      Wavelengths = new List<double>(e.Wavelengths);
    }
    #endregion


    #region - Public Properties -
    public List<double> Absorbance { get; set; }
    public List<double> Wavelengths { get; set; }
    #endregion
  }
}
