/*
 * Contract that narrows a sequence of report definitions using a set of report filters, each of
 * which carries a report type.
 */
using System.Collections.Generic;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Models.Reports;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 按报表过滤器筛选报表定义
    /// </summary>
    public interface IReportIntersector
    {
        IEnumerable<ReportDefinition> Intersect(IEnumerable<ReportDefinition> reportDefinitions,
            IEnumerable<ReportFilterDefinition> reportFilters);
    }
}
