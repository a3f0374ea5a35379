using System;
using System.Collections.Generic;
using LiteDB;
using Newtonsoft.Json;
using SQLite;

namespace SciR.Classes
{
    /// <summary>
    /// A customer's application with its models: a SQLite row (models kept as JSON text) and a document of the old LiteDB store.
    /// </summary>
    public class UniversalApplication
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public string Name { get; set; }
        [Ignore]
        public List<UniversalModel> Models { get; set; }

        // SQLite column of Models.
        [JsonIgnore, BsonIgnore]
        public string ModelsJson { get => JsonConvert.SerializeObject(Models); set => Models = JsonConvert.DeserializeObject<List<UniversalModel>>(value); }
    }
}
