using System.Collections.Generic;

namespace ZalviMex.Designer.Interfaces.InputModels
{
    /// <summary>
    /// 模板
    /// </summary>
    public class ReportDefinitionInputModel
    {        /// <summary>
        /// 报表类型
        /// </summary>
        public int ReportType { get; set; }
        /// <summary>
        /// 该报表可见的报表类型
        /// </summary>
        public HashSet<int> VisibleToReportTypes { get; set; }
        /// <summary>
        /// 报表名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 数据来源过滤器名称
        /// </summary>
        public string DataFilterType { get; set; }
    }
}
