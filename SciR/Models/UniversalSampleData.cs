/*
 * A Table storage entity for one sample reading, with its keys built from the customer and the
 * sample.
 */
using SciR.Classes;
using SciR.Services;
using System;
using System.Text.RegularExpressions;
using Microsoft.Azure.Cosmos.Table;
namespace SciR.Models
{
    /// <summary>
    /// Its other properties are set by the caller after construction.
    /// </summary>
    public class UniversalSampleData : TableEntity
    {
        public UniversalSampleData(TableStorageService.CustomerEntity customer, SampleData sample)
        {
            // Strips \ / : * ? " < > | # from each key part, because Table storage rejects some of
            // these in keys. Example: "a/b:c" becomes "abc". Parts are joined with single spaces.
            Regex regex = new Regex(@"[\\/:*?""<>|#]");
            // PartitionKey groups rows by company, site and customer partition key.
            PartitionKey = regex.Replace(customer.Company, "") + " " + regex.Replace(customer.Site, "") + " " + regex.Replace(customer.PartitionKey, "");
            // RowKey is built from type, name and timestamp. Two samples that match in all three
            // for the same customer get the same keys.
            RowKey = regex.Replace(sample.Type.ToString(), "") + " " + regex.Replace(sample.Name, "") + " " + regex.Replace(sample.DateTime, "");

        }

        public int ID { get; set; }
        public string UserName { get; set; }
        public string UserSite { get; set; }
        public string Name { get; set; }
        public string DateTime { get; set; }
        public string Type { get; set; }
        public string Comment { get; set; }
        public string PredictedValues { get; set; }
        public string Signal { get; set; }
        public string Wavelenght { get; set; }
        public double Temperature { get; set; }
        public string SerialNumber { get; set; }
        public string geoLocation { get; set; }
        public bool cloudSync { get; set; }


    }
}
