using System;
using Microsoft.Azure.Cosmos.Table;

namespace SciR.Models
{
    /// <summary>
    /// A failed upload logged to the cloud table: partition is the user, each entry gets its own row key.
    /// </summary>
    public class UniversalLogEntity : TableEntity
    {
        public UniversalLogEntity()
        {
            RowKey = Guid.NewGuid().ToString();
        }

        public string user { get => PartitionKey; set => PartitionKey = value; }
        public string info { get; set; }
        public string date { get; set; }
        public string log { get; set; }
        public string item { get; set; }
    }
}
