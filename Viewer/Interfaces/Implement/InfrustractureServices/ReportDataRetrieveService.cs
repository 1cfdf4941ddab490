/*
 * Fetches report data by posting a ReportDataRequest to MarsAppEnvironment.DataProviderPath. The
 * four public methods differ only in whether a script is sent and whether the post returns a Task
 * or runs synchronously. Each one builds its request through CreateRequest. The path is read on
 * every call, so changing it affects only later requests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZalviMex.Infrastructure.Helpers;
using ZalviMex.Mars.Models;
using ZalviMex.Models.Reports;
using ZalviMex.Viewer.Interfaces.InfrastructureServices;

namespace ZalviMex.Viewer.Interfaces.Implement.InfrustractureServices
{
    /// <summary>
    /// 向 MarsAppEnvironment.DataProviderPath 指向的数据提供服务请求报表数据
    /// </summary>
    public class ReportDataRetrieveService : IReportDataRetrieveService
    {
        public Task<MemoryStream> GetDataAsync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters)
        {
            // A null script marks a plain data source request; the Special methods pass the
            // caller's script instead.
            return HttpRequestHelper.Post(MarsAppEnvironment.DataProviderPath, CreateRequest(dataSourceName, filterId, null, parameters));
        }

        public Task<MemoryStream> GetSpecialDataAsync(string dataSourceName, string filterId, string script, IEnumerable<DataParameter> parameters)
        {
            return HttpRequestHelper.Post(MarsAppEnvironment.DataProviderPath, CreateRequest(dataSourceName, filterId, script, parameters));
        }

        public MemoryStream GetDataSync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters)
        {
            return HttpRequestHelper.PostSync(MarsAppEnvironment.DataProviderPath, CreateRequest(dataSourceName, filterId, null, parameters));
        }

        public MemoryStream GetSpecialDataSync(string dataSourceName, string filterId, string script, IEnumerable<DataParameter> parameters)
        {
            return HttpRequestHelper.PostSync(MarsAppEnvironment.DataProviderPath, CreateRequest(dataSourceName, filterId, script, parameters));
        }

        private ReportDataRequest CreateRequest(string dataSourceName, string filterId, string script, IEnumerable<DataParameter> parameters)
        {
            // ToList creates a new list, so later changes to the caller's sequence do not alter
            // the request. The DataParameter objects themselves are shared, not copied. A null
            // sequence becomes an empty list, and a lazy query is enumerated here once.
            return new ReportDataRequest
            {
                DataSourceName = dataSourceName,
                FilterId = filterId,
                Script = script,
                Parameters = (parameters ?? Enumerable.Empty<DataParameter>()).ToList()
            };
        }
    }
}
