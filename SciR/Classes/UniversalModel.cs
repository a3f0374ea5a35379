using System.Collections.Generic;

namespace SciR.Classes
{
    /// <summary>
    /// One prediction model of an application, as stored in the customer's model blobs (one JSON per model).
    /// </summary>
    public class UniversalModel
    {
        public string ApplicationName { get; set; }
        public string ParameterName { get; set; }
        public List<string> ModelSummary { get; set; }
        public List<string> Ysummary { get; set; }
        public int Scans { get; set; }
    }
}
