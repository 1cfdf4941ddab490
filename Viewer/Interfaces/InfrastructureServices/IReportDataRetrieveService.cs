/*
 * Contract for fetching report data as MemoryStreams in four forms: plain or script-based, each
 * either as a Task or synchronously.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ZalviMex.Models.Reports;

namespace ZalviMex.Viewer.Interfaces.InfrastructureServices
{
    /// <summary>
    /// 从数据提供服务获取报表数据（XML）
    /// </summary>
    public interface IReportDataRetrieveService
    {
        Task<MemoryStream> GetDataAsync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters);
        /// <summary>
        /// The Special variants add a script argument to the source name, filter id and parameters.
        /// </summary>
        Task<MemoryStream> GetSpecialDataAsync(string dataSourceName, string filterId, string script, IEnumerable<DataParameter> parameters);
        MemoryStream GetDataSync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters);
        MemoryStream GetSpecialDataSync(string dataSourceName, string filterId, string script, IEnumerable<DataParameter> parameters);
    }
}
