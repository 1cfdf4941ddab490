namespace ZalviMex.StiReportExtensions.Winform
{
    /// <summary>
    /// 用于读取报表模板内容的报表
    /// </summary>
    public class FutureStiReport : FutureBaseStiReport
    {
    }
}
