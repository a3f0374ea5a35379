/*
 * Defines the sample storage used through DependencyService: read all samples, insert many at
 * once, and update or delete a single sample.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SciR.Classes;

namespace SciR.SqliteDatabase.LocalDatasource
{
    /// <summary>
    /// The local store of measured samples.
    /// </summary>
    public interface ISampleLocalDatasource
    {
        Task<List<SampleData>> GetAllAsListAsync();
        Task SaveManyAsync(List<SampleData> samples);
        Task UpdateAsync(SampleData sample);
        Task DeleteAsync(SampleData sample);
    }
}
