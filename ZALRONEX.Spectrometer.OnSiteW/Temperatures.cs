/*
 * Converts forward, board and detector temperature counts to doubles, each through its own
 * TemperatureConverter method, with the forward count going through FLIR. Conversion happens once
 * in the Temperatures constructor, which reads from the given TemperaturesRawCounts, so later
 * changes to those counts are not reflected.
 */
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;

namespace ZALRONEX.Spectrometer.OnSiteW
{
    public class TemperaturesRawCounts
    {
        public uint Forward { get; set; }
        public uint Board { get; set; }
        public uint Detector { get; set; }

        public TemperaturesRawCounts() { }
    }

    public class Temperatures
    {
        public Temperatures(TemperaturesRawCounts raw)
        {
            Forward = TemperatureConverter.FLIR(raw.Forward);
            Board = TemperatureConverter.Board(raw.Board);
            Detector = TemperatureConverter.Detector(raw.Detector);
        }

        public double Forward { get; set; }
        public double Board { get; set; }
        public double Detector { get; set; }
    }
}
