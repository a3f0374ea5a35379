using System.Collections.Generic;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;

namespace ZALRONEX.Spectrometer.OnSiteW
{
  public class ComponentScanEventArgs : ComponentScanBasicEventArgs
  {
    #region - Constructors/Destructor -
    public ComponentScanEventArgs(SpectraData sd, List<double> wavelengths)
      : base(sd, wavelengths)
    {
      IsSaturated = false;
      FactorySerialNumber = "";
    }

    /// <summary>
    /// Keeps the base class's copies, so handlers that change the spectra or wavelength list do
    /// not change e.
    /// </summary>
    public ComponentScanEventArgs(ComponentScanBasicEventArgs e, string serialNumber, bool saturated)
      : base(e)
    {
      IsSaturated = saturated;
      FactorySerialNumber = serialNumber;
    }
    #endregion

    #region - Public Properties -
    public bool IsSaturated { get; set; }
    public string FactorySerialNumber { get; private set; }
    #endregion
  }
}
