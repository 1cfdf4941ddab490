/*
 * A Stimulsoft band for the table title area that can opt in to default template styling.
 */
using Stimulsoft.Report.Components;

namespace ZalviMex.StiReportExtensions.Winform.Components
{
    /// <summary>
    /// 表格标题区
    /// </summary>
    public class FutureTableTitleBand : StiBand, IFutureComponent
    {
        public bool ApplyDefaultTemplateStyle { get; set; }
    }
}
