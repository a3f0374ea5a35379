/*
 * Maps data in two directions. A cloud model entity becomes a UniversalModel by splitting its
 * summary strings into lines. A local SampleData becomes a UniversalSampleData for one customer:
 * its fields are copied and its three lists are flattened to JSON text.
 */
using System.Linq;
using Newtonsoft.Json;
using SciR.Models;
using SciR.Services;

namespace SciR.Classes
{
    /// <summary>
    /// Converts between the cloud entities and the app's models.
    /// </summary>
    public class UniversalConverters
    {
        /// <summary>
        /// For example, ModelSummary "a\nb" gives ["a", "b"]; a null summary stays null because of
        /// the ?. operator, and the call does not throw.
        /// </summary>
        public UniversalModel jsonModelToUniversalModel(UniversalModelEntity entity)
        {
            return new UniversalModel
            {
                ApplicationName = entity.ApplicationName,
                ParameterName = entity.ParameterName,
                ModelSummary = entity.ModelSummary?.Split('\n').ToList(),
                Ysummary = entity.Ysummary?.Split('\n').ToList(),
                Scans = entity.Scans
            };
        }

        public UniversalSampleData sampleDataToUniversalSampleData(TableStorageService.CustomerEntity customer, SampleData sample)
        {
            // The initializer runs after the constructor, so these values override any the
            // constructor set. The lists use the same JSON text as SampleData's SQLite columns.
            return new UniversalSampleData(customer, sample)
            {
                ID = sample.ID,
                UserName = sample.UserName,
                UserSite = sample.UserSite,
                Name = sample.Name,
                DateTime = sample.DateTime,
                Type = sample.Type,
                Comment = sample.Comment,
                PredictedValues = JsonConvert.SerializeObject(sample.PredictedValues),
                Signal = JsonConvert.SerializeObject(sample.Signal),
                Wavelenght = JsonConvert.SerializeObject(sample.Wavelenght),
                Temperature = sample.Temperature,
                SerialNumber = sample.SerialNumber,
                geoLocation = sample.geoLocation,
                cloudSync = sample.cloudSync
            };
        }
    }
}
