/*
 * Keeps report data byte arrays in memory. A single entry can be at most 1 MB, and all entries
 * together at most 200 MB. Entries sit in a linked list: new and recently read ones go to the end,
 * and eviction takes them from the front. One lock guards both the list and the size total. Cache
 * returns the evicted items so the caller can store them somewhere else.
 */
using System.Collections.Generic;

namespace ZalviMex.Viewer.Interfaces.Implement.InfrustractureServices
{
    class ReportSmallDataCache
    {
        const int SMALL_DATA_MAX_MEMORY_SIZE = 1 * 1024 * 1024; // 1 MB for a single report data 
        const int SMALL_DATA_MAX_CACHE_MEMORY_SIZE = 200 * 1024 * 1024; // 200MB 

        /// <summary>
        /// The front holds the entry least recently added or read.
        /// </summary>
        LinkedList<ReportSmallDataCacheItem> _cachedItems;
        /// <summary>
        /// Sum of the Content lengths of all entries in the list.
        /// </summary>
        int _cachedMemorySize;
        object _lock = new object();
        public ReportSmallDataCache()
        {
            ResetCache();
        }

        public void Clear()
        {
            ResetCache();
        }

        /// <summary>
        /// Cache does not look for an existing key, so a repeated key adds a second entry. Get then
        /// returns the entry nearest the front.
        /// </summary>
        public ReportSmallDataCacheResult Cache(string key, byte[] content)
        {
            var result = new ReportSmallDataCacheResult { IsCached = false };
            // Content of 2 MB is refused here with IsCached false, and nothing is evicted.
            if (content.Length > SMALL_DATA_MAX_MEMORY_SIZE) { return result; }

            var item = new ReportSmallDataCacheItem { Key = key, Content = content };
            lock (_lock)
            {
                // If 199.5 MB is held and a 1 MB item arrives, entries are removed from the front
                // until the total plus 1 MB is no more than 200 MB.
                while (_cachedMemorySize + content.Length > SMALL_DATA_MAX_CACHE_MEMORY_SIZE)
                {
                    var toBeRemoved = _cachedItems.First;
                    _cachedItems.RemoveFirst();
                    _cachedMemorySize = _cachedMemorySize - toBeRemoved.Value.Content.Length;
                    result.RemovedItems.Add(toBeRemoved.Value);
                }
                _cachedItems.AddLast(item);
                _cachedMemorySize += item.Content.Length;
            }
            result.IsCached = true;
            return result;
        }

        public byte[] Get(string key)
        {
            lock (_lock)
            {
                // A linear scan from the front, so lookup time grows with the number of entries.
                var valueNode = _cachedItems.First;
                while (valueNode != null)
                {
                    if (valueNode.Value.Key == key) { break; }
                    valueNode = valueNode.Next;
                }
                if (valueNode == null) { return null; }
                // Moving the found node to the end marks it as recently used and protects it from
                // the next evictions.
                _cachedItems.Remove(valueNode);
                _cachedItems.AddLast(valueNode);
                return valueNode.Value.Content;
            }
        }

        void ResetCache()
        {
            lock (_lock)
            {
                _cachedItems = new LinkedList<ReportSmallDataCacheItem>();
                _cachedMemorySize = 0;
            }
        }
    }

    class ReportSmallDataCacheItem
    {
        public string Key { get; set; }

        public byte[] Content { get; set; }
    }

    /// <summary>
    /// Returned by Cache: IsCached tells whether the content was stored, and RemovedItems lists the
    /// entries evicted to make room for it.
    /// </summary>
    class ReportSmallDataCacheResult
    {
        public ReportSmallDataCacheResult()
        {
            RemovedItems = new List<ReportSmallDataCacheItem>();
        }

        public bool IsCached { get; set; }

        public List<ReportSmallDataCacheItem> RemovedItems { get; private set; }
    }
}
