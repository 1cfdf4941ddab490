/*
 * A request object that names a data source and a filter, with an optional script and a parameter
 * list.
 */
using System.Collections.Generic;
using ZalviMex.Models.Reports;

namespace ZalviMex.Viewer.Interfaces.Implement.InfrustractureServices
{
    /// <summary>
    /// 发给数据提供服务的取数请求（XML）
    /// </summary>
    public class ReportDataRequest
    {
        public string DataSourceName { get; set; }

        public string FilterId { get; set; }

        /// <summary>
        /// 脚本取数时的脚本，按数据源取数时为 null
        /// </summary>
        public string Script { get; set; }

        public List<DataParameter> Parameters { get; set; }
    }
}
