/*
 * Contract that fills containers supplied by the caller instead of returning data. Plain queries
 * fill a DataTable and script queries fill a DataSet, each in Task and synchronous form.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using ZalviMex.Models.Reports;

namespace ZalviMex.Viewer.Interfaces.Repositories
{
    /// <summary>
    /// 报表数据仓储：先查缓存，再向数据提供服务取数
    /// </summary>
    public interface IReportDataRepository
    {
        Task QueryAsync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters, DataTable dataContainer);
        Task QueryAsync(string dataSourceName, string filterId, string script, IEnumerable<DataParameter> parameters, DataSet dataContainer);
        void QuerySync(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters, DataTable dataTable);
        void QuerySync(string dataSourceName, string filterId, string script, IEnumerable<DataParameter> parameters, DataSet dataContainer);
    }
}
