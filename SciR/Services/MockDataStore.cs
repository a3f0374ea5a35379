/*
 * Keeps each added item in a list for the life of the store. Adding always succeeds and returns an
 * already finished task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SciR.Models;

namespace SciR.Services
{
    /// <summary>
    /// Keeps the items in memory.
    /// </summary>
    public class MockDataStore : IDataStore<Item>
    {
        private readonly List<Item> items = new List<Item>();

        public Task<bool> AddItemAsync(Item item)
        {
            items.Add(item);
            return Task.FromResult(true);
        }
    }
}
