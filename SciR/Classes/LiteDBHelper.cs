using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LiteDB;
using static SciR.Services.TableStorageService;

namespace SciR.Classes
{
    /// <summary>
    /// The old LiteDB 5 store, read once and moved to SQLite. In the documents folder: "SciR.db" holds the
    /// collections "customerCache" (CustomerEntity) and "applications" (UniversalApplication); each customer's
    /// samples (SampleData) are in the collection "samples" of "{Company}-{PartitionKey}-database.db".
    /// </summary>
    public static class LiteDBHelper
    {
        private const string AppDbName = "SciR.db";
        private const string CustomerCacheCollection = "customerCache";
        private const string ApplicationsCollection = "applications";
        private const string SamplesCollection = "samples";

        private static readonly object gate = new object();

        private static string Folder => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        private static string AppDbPath => Path.Combine(Folder, AppDbName);
        private static string CustomerDbPath(CustomerEntity customer) => Path.Combine(Folder, customer.Company + "-" + customer.PartitionKey + "-database.db");

        /// <summary>
        /// All documents of a collection; none when the file was never made (nothing is created).
        /// </summary>
        private static List<T> ReadAll<T>(string file, string collection)
        {
            lock (gate)
            {
                if (!File.Exists(file))
                {
                    return new List<T>();
                }
                using (var db = new LiteDatabase(file))
                {
                    return db.GetCollection<T>(collection).FindAll().ToList();
                }
            }
        }

        private static void Drop(string file, string collection)
        {
            lock (gate)
            {
                if (!File.Exists(file))
                {
                    return;
                }
                using (var db = new LiteDatabase(file))
                {
                    db.DropCollection(collection);
                }
            }
        }

        public static List<CustomerEntity> GetCustomerOfflineCacheData() => ReadAll<CustomerEntity>(AppDbPath, CustomerCacheCollection);

        public static void DropCustomerOfflineCacheData() => Drop(AppDbPath, CustomerCacheCollection);

        public static List<UniversalApplication> GetUniversalApplications() => ReadAll<UniversalApplication>(AppDbPath, ApplicationsCollection);

        public static void DropApplicationsData() => Drop(AppDbPath, ApplicationsCollection);

        public static List<SampleData> GetAllSamplesData(CustomerEntity customer) => ReadAll<SampleData>(CustomerDbPath(customer), SamplesCollection);
    }
}
