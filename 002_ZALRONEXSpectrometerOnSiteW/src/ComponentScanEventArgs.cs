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
    /// The base copy is then replaced by the source's own instances, so this object shares its
    /// spectra and wavelength list with e.
    /// </summary>
    public ComponentScanEventArgs(ComponentScanBasicEventArgs e, string serialNumber, bool saturated)
      : base(e)
    {
      ComponentSpectraData = e.ComponentSpectraData;
      Wavelengths = e.Wavelengths;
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
