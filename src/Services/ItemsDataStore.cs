/*
 * Serves a fixed in-memory list of 30 wallpaper thumbnails, numbered 1 to 30 in their URLs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Deadpool.Models;

namespace Deadpool.Services
{
    public class ItemsDataStore : IDataStore<Item>
    {
        readonly List<Item> items = Enumerable.Range(1, 30)
            .Select(n => new Item { Path = "http://www.wallpapers.example/Deadpool/thumbs/deadpool_" + n + ".jpg" })
            .ToList();

        /// <summary>
        /// forceRefresh is ignored, and each call returns the same list instance.
        /// </summary>
        public Task<IEnumerable<Item>> GetItemsAsync(bool forceRefresh = false)
        {
            return Task.FromResult<IEnumerable<Item>>(items);
        }
    }
}
