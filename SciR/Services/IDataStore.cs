using System.Threading.Tasks;

namespace SciR.Services
{
    /// <summary>
    /// Store of template items (NewItemPage).
    /// </summary>
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
    }
}
