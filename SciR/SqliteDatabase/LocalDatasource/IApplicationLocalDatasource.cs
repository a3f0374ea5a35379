/*
 * Declares reading, saving and clearing of stored applications, which ApplicationLocalDatasource
 * backs with a SQLite table keyed by Id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SciR.Classes;

namespace SciR.SqliteDatabase.LocalDatasource
{
    /// <summary>
    /// The local store of the customer's applications.
    /// </summary>
    public interface IApplicationLocalDatasource
    {
        Task<List<UniversalApplication>> GetAllAsListAsync();
        /// <summary>
        /// In that class, an application whose Id is Guid.Empty gets a new Guid before it is
        /// inserted or replaced.
        /// </summary>
        Task SaveAsync(UniversalApplication application);
        Task SaveManyAsync(List<UniversalApplication> applications);
        Task DeleteAllAsync();
    }
}
