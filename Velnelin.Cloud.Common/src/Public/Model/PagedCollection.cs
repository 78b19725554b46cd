using System.Collections.Generic;

namespace Velnelin.Cloud.Common.Public.Model
{
    /// <summary>
    /// One page of a collection: the items of the page and the count of all items.
    /// </summary>
    public class PagedCollection<T>
    {
        public List<T> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
