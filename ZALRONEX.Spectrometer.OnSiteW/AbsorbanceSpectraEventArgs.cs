/*
 * Adds a validity flag and a factory serial number to an absorbance spectrum event, and reuses the
 * base class's list copying.
 */
namespace ZALRONEX.Spectrometer.OnSiteW
{
  public class AbsorbanceSpectraEventArgs : AbsorbanceSpectraBasicEventArgs
  {
    #region - Constructors/Destructor -
    public AbsorbanceSpectraEventArgs()
    {
      IsValid = false;
      FactorySerialNumber = "";
    }

    /// <summary>
    /// The base constructor copies e's lists. The serial number is kept as given and cannot be set
    /// again from outside the class.
    /// </summary>
    public AbsorbanceSpectraEventArgs(AbsorbanceSpectraBasicEventArgs e, string serialNumber, bool valid)
      : base(e)
    {
      IsValid = valid;
      FactorySerialNumber = serialNumber;
    }
    #endregion

    #region - Public Properties -
    public bool IsValid { get; set; }
    public string FactorySerialNumber { get; private set; }
    #endregion
  }
}
