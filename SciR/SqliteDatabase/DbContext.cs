using System;
using System.Threading.Tasks;
using SciR.Classes;
using SciR.Models;
using SQLite;
using Xamarin.Forms;

namespace SciR.SqliteDatabase
{
    /// <summary>
    /// The app's SQLite database (samples, applications, scan settings) in the documents folder.
    /// </summary>
    public class DbContext
    {
        private const string DbFileName = "SciR.db3";

        private readonly SQLiteAsyncConnection connection;
        private readonly Lazy<Task> init;

        public DbContext()
        {
            DbPath = DependencyService.Get<IHelper>().GetFilePath(DbFileName);
            connection = new SQLiteAsyncConnection(DbPath);
            init = new Lazy<Task>(() => connection.CreateTablesAsync<SampleData, UniversalApplication, ScanConfigs>());
        }

        /// <summary>
        /// Full path of the database file.
        /// </summary>
        public string DbPath { get; }

        /// <summary>
        /// Creates the tables once; the datasources await it before each use.
        /// </summary>
        public Task InitAsync() => init.Value;

        /// <summary>
        /// The connection, once the tables exist.
        /// </summary>
        public async Task<SQLiteAsyncConnection> GetConnectionAsync()
        {
            await InitAsync().ConfigureAwait(false);
            return connection;
        }
    }
}
