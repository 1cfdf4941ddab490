/*
 * Fills DataTable or DataSet containers with report data delivered as an XML stream. Each query
 * tries the cache service first and falls back to the retrieve service on a miss. All four methods
 * follow the same order: look up the cache, fetch on a miss, rewind the stream, ReadXml into the
 * container, close it, then pass the stream to CacheAsync if it was not cached. The script
 * overloads key the cache on the filter id plus the script's hash, while the plain overloads
 * validate and log freshly retrieved data. CacheService and RetrieveService must be set before any
 * query.
 */
using ZalviMex.Viewer.Interfaces.InfrastructureServices;
using System;
using System.IO;
using System.Threading.Tasks;
using ZalviMex.Viewer.Interfaces.Repositories;
using System.Collections.Generic;
using ZalviMex.Models.Reports;
using ZalviMex.Viewer.Interfaces.Implement.Helpers;
using System.Data;
using System.Threading;

namespace ZalviMex.Viewer.Interfaces.Implement.Repositories
{
    public class ReportDataRepository : IReportDataRepository
    {

        /// <summary>
        /// Static, so it is shared across all instances. At most five callers of the async
        /// DataTable overload can be past the wait at once.
        /// </summary>
        private static readonly SemaphoreSlim slim = new SemaphoreSlim(5);

        public IReportDataCacheService CacheService { get; set; }
        public IReportDataRetrieveService RetrieveService { get; set; }
        public async Task QueryAsync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters, DataTable dataContainer)
        {
            var stream = await CacheService.GetAsync(dataSourceName, filterId, parameters).ConfigureAwait(false);
            // Captured before stream is reassigned, because after retrieval stream is no longer
            // null and the cache miss would otherwise be lost.
            var needCache = stream == null;
            slim.Wait();
            try
            {
                if (stream == null)
                {
                    stream = await RetrieveService.GetDataAsync(dataSourceName, filterId, parameters).ConfigureAwait(false);

                    //根据SQL记录错误日志
                    ReportDataXmlValidateHelper.ValidateAndLog(stream, dataContainer, dataSourceName, filterId, parameters);
                }
                // ReadXml reads from the current position, so the stream is rewound to its start
                // whatever position the cache or retrieve service left it at.
                stream.Seek(0, SeekOrigin.Begin);
                dataContainer.ReadXml(stream);
                stream.Close();
                stream.Dispose();
            }
            finally
            {
                // Released in finally so that an exception from retrieval or ReadXml does not keep
                // one of the five slots taken.
                slim.Release();
            }
            if (needCache)
            {
                CacheService.CacheAsync(dataSourceName, filterId, parameters, stream).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// This overload takes no semaphore and does no validation. Its cache key joins the script's
        /// hash to the filter id, so each script has its own cache entry.
        /// </summary>
        public async Task QueryAsync(string dataSourceName, string filterId, string script, IEnumerable<DataParameter> parameters, DataSet dataContainer)
        {
            // For example, filter id "F1" with a script whose hash is 12345 gives the cache key
            // "F1.12345", and a null script gives "F1.".
            var cacheFilterId = string.Format("{0}.{1}", filterId, script?.GetHashCode());
            var stream = await CacheService.GetAsync(dataSourceName, cacheFilterId, parameters).ConfigureAwait(false);
            var needCache = stream == null;
            if (stream == null)
            {
                // The retrieve service still receives the plain filter id; only cache lookups and
                // writes use the composite key.
                stream = await RetrieveService.GetSpecialDataAsync(dataSourceName,filterId, script, parameters).ConfigureAwait(false);
            }
            stream.Seek(0, SeekOrigin.Begin);
            dataContainer.ReadXml(stream);
            stream.Close();
            stream.Dispose();
            if (needCache)
            {
                CacheService.CacheAsync(dataSourceName, cacheFilterId, parameters, stream).ConfigureAwait(false);
            }
        }

        public void QuerySync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters, DataTable dataTable)
        {
            // Synchronous version of the async DataTable overload, but it does not use the
            // semaphore.
            MemoryStream stream = CacheService.GetSync(dataSourceName, filterId, parameters);
            var needCache = stream == null;
            if (stream == null)
            {
                stream = RetrieveService.GetDataSync(dataSourceName, filterId, parameters);
                // Only freshly retrieved data is validated and logged; cache hits skip this step.
                ReportDataXmlValidateHelper.ValidateAndLog(stream, dataTable, dataSourceName, filterId, parameters);
            }
            stream.Seek(0, SeekOrigin.Begin);
            dataTable.ReadXml(stream);
            stream.Close();
            stream.Dispose();
            if (needCache)
            {
                CacheService.CacheAsync(dataSourceName, filterId, parameters, stream);
            }
        }

        public void QuerySync(string dataSourceName, string filterId, string script, IEnumerable<DataParameter> parameters, DataSet dataContainer)
        {
            var cacheFilterId = string.Format("{0}.{1}", filterId, script?.GetHashCode());
            MemoryStream stream = CacheService.GetSync(dataSourceName, cacheFilterId, parameters);
            var needCache = stream == null;
            if (stream == null)
            {
                // As in the async script overload, retrieval uses the original filter id while
                // caching uses cacheFilterId.
                stream = RetrieveService.GetSpecialDataSync(dataSourceName,filterId, script, parameters);
            }
            stream.Seek(0, SeekOrigin.Begin);
            dataContainer.ReadXml(stream);
            stream.Close();
            stream.Dispose();
            if (needCache)
            {
                CacheService.CacheAsync(dataSourceName, cacheFilterId, parameters, stream).ConfigureAwait(false);
            }
        }
    }
}
