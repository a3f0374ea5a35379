using Microsoft.Azure.Cosmos.Table;

namespace SciR.Models
{
    /// <summary>
    /// A model as the applications API answers it: summaries are single strings, one line per "\n".
    /// </summary>
    public class UniversalModelEntity : TableEntity
    {
        public string ApplicationName { get; set; }
        public string ParameterName { get; set; }
        public string ModelSummary { get; set; }
        public string Ysummary { get; set; }
        public int Scans { get; set; }
    }
}
