/*
 * Holds one report type number used to filter report definitions.
 */
namespace ZalviMex.Models.Reports
{
    /// <summary>
    /// 报表过滤器，按报表类型筛选报表定义
    /// </summary>
    public class ReportFilterDefinition
    {
        public int ReportType { get; set; }
    }
}
