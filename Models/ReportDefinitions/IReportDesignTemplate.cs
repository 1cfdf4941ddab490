namespace ZalviMex.Models.ReportDefinitions
{
    /// <summary>
    /// 设计用的报表模板
    /// </summary>
    public interface IReportDesignTemplate
    {
    }
}
