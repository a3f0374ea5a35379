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
            Analog1 = array[1];
            Battery = array[2];
        }

        public double McuTemperature { get; set; }

        public uint Analog1 { get; set; }

        public uint Battery { get; set; }
    }
}
