/*
 * One sample record serves two stores. SQLite maps the scalar properties to columns, skips the
 * three lists through Ignore, and stores each list through its JSON twin. LiteDB reads the lists
 * directly and skips the twins through BsonIgnore. Json serialization also skips the twins, so a
 * JSON copy carries each list once.
 */
using System.Collections.Generic;
using LiteDB;
using Newtonsoft.Json;
using SQLite;

namespace SciR.Classes
{
    /// <summary>
    /// One measured sample: a SQLite row (lists kept as JSON text columns) and a document of the old LiteDB store.
    /// </summary>
    public class SampleData
    {
        /// <summary>
        /// SQLite assigns ID when the row is inserted; SampleLocalDatasource orders by it and finds
        /// rows by it for update and delete.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string UserName { get; set; }
        public string UserSite { get; set; }
        public string Name { get; set; }
        public string DateTime { get; set; }
        public string Type { get; set; }
        public string Comment { get; set; }
        public string SerialNumber { get; set; }
        public double Temperature { get; set; }
        public string geoLocation { get; set; }
        public bool cloudSync { get; set; }
        [Ignore]
        public List<PredictedValues> PredictedValues { get; set; } = new List<PredictedValues>();
        [Ignore]
        public List<double> Signal { get; set; } = new List<double>();
        [Ignore]
        public List<double> Wavelenght { get; set; } = new List<double>();

        // SQLite columns of the lists above.
        [JsonIgnore, BsonIgnore]
        public string PredictedValuesJson { get => JsonConvert.SerializeObject(PredictedValues); set => PredictedValues = JsonConvert.DeserializeObject<List<PredictedValues>>(value); }
        /// <summary>
        /// Reading a twin serializes the current list, and writing one replaces the list. For
        /// example, Signal [0.5, 0.7] is stored as the text "[0.5,0.7]".
        /// </summary>
        [JsonIgnore, BsonIgnore]
        public string SignalJson { get => JsonConvert.SerializeObject(Signal); set => Signal = JsonConvert.DeserializeObject<List<double>>(value); }
        [JsonIgnore, BsonIgnore]
        public string WavelenghtJson { get => JsonConvert.SerializeObject(Wavelenght); set => Wavelenght = JsonConvert.DeserializeObject<List<double>>(value); }
    }
}
