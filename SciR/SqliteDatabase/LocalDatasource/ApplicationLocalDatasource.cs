using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SciR.Classes;
using SQLite;
using Xamarin.Forms;

namespace SciR.SqliteDatabase.LocalDatasource
{
    /// <summary>
    /// Applications in the SQLite database, keyed by Id.
    /// </summary>
    public class ApplicationLocalDatasource : IApplicationLocalDatasource
    {
        private Task<SQLiteAsyncConnection> Db() => DependencyService.Get<DbContext>().GetConnectionAsync();

        public async Task<List<UniversalApplication>> GetAllAsListAsync()
        {
            return await (await Db().ConfigureAwait(false)).Table<UniversalApplication>().ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Inserts or replaces by Id; an application without one (from the blob download) gets a new Id.
        /// </summary>
        public async Task SaveAsync(UniversalApplication application)
        {
            if (application.Id == Guid.Empty)
            {
                application.Id = Guid.NewGuid();
            }
            await (await Db().ConfigureAwait(false)).InsertOrReplaceAsync(application).ConfigureAwait(false);
        }

        public async Task SaveManyAsync(List<UniversalApplication> applications)
        {
            foreach (var application in applications)
            {
                await SaveAsync(application).ConfigureAwait(false);
            }
        }

        public async Task DeleteAllAsync()
        {
            await (await Db().ConfigureAwait(false)).DeleteAllAsync<UniversalApplication>().ConfigureAwait(false);
        }
    }
}
