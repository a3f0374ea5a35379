/*
 * Wraps an exception so it can be passed to handlers as event data; the exception is fixed at
 * construction.
 */
using System;

namespace ZALRONEX.Spectrometer.OnSiteW
{
  public class ExceptionEventArgs : EventArgs
  {
    #region - Constructors/Destructor -
    public ExceptionEventArgs(System.Exception ex)
    {
      TheException = ex;
    }
    #endregion

    #region - Public Methods -
    public System.Exception TheException { get; private set; }
    #endregion
  }
}
