/*
 * Contract for caching data streams. Caching and lookup take the same data source name, filter id
 * and parameter set, with async and sync reads, an async clear and a synchronous ReFresh.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ZalviMex.Models.Reports;

namespace ZalviMex.Viewer.Interfaces.InfrastructureServices
{
    /// <summary>
    /// 报表数据缓存
    /// </summary>
    public interface IReportDataCacheService
    {
        Task CacheAsync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters, MemoryStream content);
        Task ClearAsync();
        Task<MemoryStream> GetAsync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters);
        MemoryStream GetSync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters);
        void ReFresh();
    }
}
