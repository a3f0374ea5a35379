/*
 * Each call fetches the shared DbContext from DependencyService and awaits its connection, which
 * first makes sure the tables exist. It then runs one sqlite-net operation. ConfigureAwait(false)
 * lets the continuations run off the UI thread.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SciR.Classes;
using SQLite;
using Xamarin.Forms;

namespace SciR.SqliteDatabase.LocalDatasource
{
    /// <summary>
    /// Samples in the SQLite database, oldest first (by ID).
    /// </summary>
    public class SampleLocalDatasource : ISampleLocalDatasource
    {
        private Task<SQLiteAsyncConnection> Db() => DependencyService.Get<DbContext>().GetConnectionAsync();

        public async Task<List<SampleData>> GetAllAsListAsync()
        {
            // ID auto-increments, so ordering by it returns the samples in the order they were
            // inserted.
            return await (await Db().ConfigureAwait(false)).Table<SampleData>().OrderBy(s => s.ID).ToListAsync().ConfigureAwait(false);
        }

        public async Task SaveManyAsync(List<SampleData> samples)
        {
            await (await Db().ConfigureAwait(false)).InsertAllAsync(samples).ConfigureAwait(false);
        }

        public async Task UpdateAsync(SampleData sample)
        {
            // Update and delete match the row by the sample's ID primary key.
            await (await Db().ConfigureAwait(false)).UpdateAsync(sample).ConfigureAwait(false);
        }

        public async Task DeleteAsync(SampleData sample)
        {
            await (await Db().ConfigureAwait(false)).DeleteAsync(sample).ConfigureAwait(false);
        }
    }
}
