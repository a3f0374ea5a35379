/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters
{
    internal class OperationFlagConverter
    {
        public OperationFlagConverter()
        {
        }
    }
}
