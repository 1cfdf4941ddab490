using Stimulsoft.Report;

namespace ZalviMex.StiReportExtensions.Winform
{
    /// <summary>
    /// 报表基类
    /// </summary>
    public class FutureBaseStiReport : StiReport
    {
        /// <summary>
        /// 数据处理脚本，随报表模板保存
        /// </summary>
        public string DataHandleScript { get; set; }
    }
}
