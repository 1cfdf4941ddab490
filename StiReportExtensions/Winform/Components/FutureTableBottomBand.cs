/*
 * A Stimulsoft band for the table bottom area that can opt in to default template styling.
 */
using Stimulsoft.Report.Components;

namespace ZalviMex.StiReportExtensions.Winform.Components
{
    /// <summary>
    /// 表格底部区
    /// </summary>
    public class FutureTableBottomBand : StiBand, IFutureComponent
    {
        public bool ApplyDefaultTemplateStyle { get; set; }
    }
}
