/*
 * Contract that returns report data as DataSets shaped by a supplied schema. It works either for
 * several data source names at once or for one source with a script, in async and sync forms.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using ZalviMex.Models.Reports;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 报表数据提供服务
    /// </summary>
    public interface IReportDataProvideService
    {
        /// <summary>
        /// Only this multi-source async overload takes a CancellationToken.
        /// </summary>
        Task<DataSet> GetReportDataAsync(IEnumerable<string> dataSourceNames, string filterId,
            IEnumerable<DataParameter> parameters, DataSet schema, CancellationToken cancellationToken);
        Task<DataSet> GetReportDataAsync(string dataSourceName, string filterId, string script,
            IEnumerable<DataParameter> parameters, DataSet schema);
        DataSet GetReportDataSync(IEnumerable<string> dataSourceNames, string filterId, IEnumerable<DataParameter> parameters, DataSet schema);
        DataSet GetReportDataSync(string dataSourceName, string filterId, string script, IEnumerable<DataParameter> parameters, DataSet schema);
    }
}
