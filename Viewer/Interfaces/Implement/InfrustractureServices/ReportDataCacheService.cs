/*
 * Caches report data streams under a key made from the data source, filter and parameters. Content
 * of 1 MB or less goes to an in-memory cache, and larger content goes to a file in a directory
 * owned by this instance. Content the memory cache evicts is written to a file, so it can still be
 * read. _cachedKeys records where each key lives, and the get methods use it to pick the store.
 * Every public operation logs its exceptions and swallows them, so a failed get returns null.
 * ReFresh starts a new empty memory cache, key map and directory, and ClearAsync deletes old cache
 * directories, HTTP logs and temp files.
 */
using Common.Logging;
using ZalviMex.Models.Reports;
using ZalviMex.Viewer.Interfaces.Implement.Helpers;
using ZalviMex.Viewer.Interfaces.InfrastructureServices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ZalviMex.Viewer.Interfaces.Implement.InfrustractureServices
{
    public class ReportDataCacheService : IReportDataCacheService
    {
        /// <summary>
        /// In-memory store for entries of 1 MB or less, with a 200 MB total.
        /// </summary>
        ReportSmallDataCache _cache;
        /// <summary>
        /// Maps each cached key to true when its bytes are in _cache and false when they are in a
        /// file; a missing key means nothing is cached for it.
        /// </summary>
        ConcurrentDictionary<string, bool> _cachedKeys;
        /// <summary>
        /// Subdirectory of CACHE_DIRECTORY named by a new GUID, so each instance and each ReFresh
        /// writes to a directory of its own.
        /// </summary>
        string _currentDir;

        private static readonly string CACHE_DIRECTORY = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Caches", "ReportDataCaches");
        private static readonly string HTTPLOGS_DIRECTORY = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HttpLogs", "Responses");
        private static readonly string Temp_DIRECTORY = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");

        public ReportDataCacheService()
        {
            _cache = new ReportSmallDataCache();
            _cachedKeys = new ConcurrentDictionary<string, bool>();
            _currentDir = Path.Combine(CACHE_DIRECTORY, Guid.NewGuid().ToString("d"));
            Directory.CreateDirectory(_currentDir);
        }

        public async Task CacheAsync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters, MemoryStream content)
        {
            try
            {
                var key = ReportDataKeyGenerator.Generate(dataSourceName, filterId, parameters);
                // A key that is already cached is not written again, so the first content stored
                // for a key stays.
                if (_cachedKeys.ContainsKey(key)) { return; }
                // ToArray copies the whole stream whatever its Position is.
                var bytes = content.ToArray();
                var smallDataResult = this.CacheToSmallData(key, bytes);
                if (smallDataResult.IsCached)
                {
                    // Items pushed out of memory have already been removed from _cachedKeys, and
                    // writing them to file adds them back as false.
                    if (smallDataResult.RemovedItems.Count > 0)
                    {
                        foreach (var item in smallDataResult.RemovedItems)
                        {
                            await CacheToFile(item.Key, item.Content).ConfigureAwait(false);
                        }
                    }
                    return;
                }

                // Reached only when the small-data cache refused the content, which happens when
                // it is larger than 1 MB.
                await CacheToFile(key, bytes).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller cannot tell whether the content was
                // cached.
                LogManager.GetLogger("CacheExceptions").Error(ex.Message, ex);
            }
        }

        public async Task ClearAsync()
        {
            try
            {
                // Runs the synchronous Clear on a thread-pool thread so the caller is not blocked
                // by the disk work.
                await Task.Factory.StartNew(this.Clear, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("CacheExceptions").Error(ex.Message, ex);
            }
        }

        public async Task<MemoryStream> GetAsync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters)
        {
            MemoryStream result = null;
            try
            {
                var key = ReportDataKeyGenerator.Generate(dataSourceName, filterId, parameters);
                if (!_cachedKeys.ContainsKey(key))
                {
                    return null;
                }
                // True means the bytes are in memory; false means they are in the .rptdata file in
                // _currentDir.
                if (_cachedKeys[key])
                {
                    // Returns null if the memory cache no longer holds the key.
                    result = this.GetFromSmallData(key);
                }
                else
                {
                    result = await this.GetFromFile(key).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("CacheExceptions").Error(ex.Message, ex);
            }
            return result;
        }

        /// <summary>
        /// Follows the same logic as GetAsync but reads the file synchronously.
        /// </summary>
        public MemoryStream GetSync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters)
        {
            MemoryStream result = null;
            try
            {
                var key = ReportDataKeyGenerator.Generate(dataSourceName, filterId, parameters);
                if (!_cachedKeys.ContainsKey(key))
                {
                    return null;
                }
                if (_cachedKeys[key])
                {
                    result = this.GetFromSmallData(key);
                }
                else
                {
                    result = this.GetFromFileSync(key);
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("CacheExceptions").Error(ex.Message, ex);
            }
            return result;
        }

        /// <summary>
        /// Files in the previous directory stay on disk; Clear later deletes every cache directory
        /// except the current one.
        /// </summary>
        public void ReFresh()
        {
            _cache = new ReportSmallDataCache();
            _cachedKeys = new ConcurrentDictionary<string, bool>();
            _currentDir = Path.Combine(CACHE_DIRECTORY, Guid.NewGuid().ToString("d"));
            Directory.CreateDirectory(_currentDir);
        }

        private ReportSmallDataCacheResult CacheToSmallData(string key, byte[] content)
        {
            var result = _cache.Cache(key, content);
            if (result.IsCached == true)
            {
                // Marks the key as held in memory, whatever value it had before.
                _cachedKeys.AddOrUpdate(key, true, (cKey, oldValue) => { return true; });

                bool val;
                // Keys of evicted items are removed here, and CacheAsync then writes those items
                // to file. Until it does, those keys are absent from the map.
                result.RemovedItems.ForEach(x => _cachedKeys.TryRemove(x.Key, out val));

            }
            return result;
        }

        private async Task CacheToFile(string key, byte[] content)
        {
            // The file name is the key plus ".rptdata", and FileMode.Create overwrites an existing
            // file with that name.
            using (var subStream = new FileStream(Path.Combine(_currentDir, key + ".rptdata"), FileMode.Create, FileAccess.Write))
            {
                await subStream.WriteAsync(content, 0, content.Length).ConfigureAwait(false);
            }
            // The key is marked as on disk only after the write has completed, so a reader is not
            // sent to a file that is still being written.
            _cachedKeys.AddOrUpdate(key, false, (cKey, oldValue) => { return false; });
        }

        private MemoryStream GetFromSmallData(string key)
        {
            var buffer = _cache.Get(key);
            if (buffer != null)
            {
                // The stream wraps the cached array itself and is not writable. It is publicly
                // visible, so GetBuffer works on it.
                return new MemoryStream(buffer, 0, buffer.Length, false, true);
            }

            return null;
        }

        private async Task<MemoryStream> GetFromFile(string key)
        {
            byte[] buffer;

            using (var subStream = new FileStream(Path.Combine(_currentDir, key + ".rptdata"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The buffer is sized to the file's length when the file is opened.
                buffer = new byte[subStream.Length];
                // A read may return fewer bytes than asked for, so it is repeated until the buffer
                // is full or the file ends.
                int read = 0, count;
                while (read < buffer.Length && (count = await subStream.ReadAsync(buffer, read, buffer.Length - read).ConfigureAwait(false)) > 0)
                {
                    read += count;
                }
            }

            return new MemoryStream(buffer, 0, buffer.Length, false, true);
        }

        private MemoryStream GetFromFileSync(string key)
        {
            MemoryStream result = null;

            // FileShare.Read lets several readers open the same file at once.
            using (var subStream = new FileStream(Path.Combine(_currentDir, key + ".rptdata"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var buffer = new byte[subStream.Length];
                int read = 0, count;
                while (read < buffer.Length && (count = subStream.Read(buffer, read, buffer.Length - read)) > 0)
                {
                    read += count;
                }
                result = new MemoryStream(buffer, 0, buffer.Length, false, true);
            }
            return result;
        }

        /// <summary>
        /// Deletes the loose files and all subdirectories in CACHE_DIRECTORY except _currentDir, so
        /// this instance's files survive. It empties HTTPLOGS_DIRECTORY completely, and deletes
        /// only the top-level files in Temp_DIRECTORY, leaving its subdirectories.
        /// </summary>
        void Clear()
        {
            if (Directory.Exists(CACHE_DIRECTORY))
            {
                var info = new DirectoryInfo(CACHE_DIRECTORY);
                var cFiles = info.GetFiles();
                foreach (var f in cFiles)
                {
                    f.Delete();
                }
                var cDirs = info.GetDirectories();
                foreach (var f in cDirs)
                {
                    // The comparison is an exact string match; both paths are built by
                    // Path.Combine from the same base directory.
                    if (f.FullName != _currentDir)
                    {
                        f.Delete(true);
                    }
                }
            }
            if (Directory.Exists(HTTPLOGS_DIRECTORY))
            {
                var info = new DirectoryInfo(HTTPLOGS_DIRECTORY);
                var cFiles = info.GetFiles();
                foreach (var f in cFiles)
                {
                    f.Delete();
                }
                var cDirs = info.GetDirectories();
                foreach (var f in cDirs)
                {
                    f.Delete(true);
                }
            }
            if (Directory.Exists(Temp_DIRECTORY))
            {
                var info = new DirectoryInfo(Temp_DIRECTORY);
                var cFiles = info.GetFiles();
                foreach (var f in cFiles)
                {
                    f.Delete();
                }
            }
        }
    }
}
