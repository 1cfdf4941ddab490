/*
 * Template kinds. ReportTitle and ReportFooter reuse values 1 and 2, so ToString may return either
 * name.
 */
namespace ZalviMex.Models.ReportDefinitions
{
    /// <summary>
    /// 模板类型：表眉分组的报表即报表标题模板，表脚分组的报表即报表表脚模板
    /// </summary>
    public enum TempletType
    {
        Default = 0,
        StatementHeader = 1,
        StatementFooter = 2,
        ReportTitle = StatementHeader,
        ReportFooter = StatementFooter
    }
}
