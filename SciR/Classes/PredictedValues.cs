namespace SciR.Classes
{
    /// <summary>
    /// One predicted parameter of a sample, e.g. "PP" 99.1.
    /// </summary>
    public class PredictedValues
    {
        public string ParameterName { get; set; }
        public double Value { get; set; }
    }
}
