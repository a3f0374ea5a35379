using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib
{
    /// <summary>
    /// The 8-value operation information array: MCU temperature counts, analog input 1, battery, then five reserved values.
    /// </summary>
    public class OperationalInformation
    {
        public OperationalInformation(uint[] array)
        {
            McuTemperature = TemperatureConverter.Board(array[0]);
        }

        public double McuTemperature { get; set; }
    }
}
