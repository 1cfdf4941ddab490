/*
 * Pairs a style name with a StiStyle; StyleResolver fills both from a report component.
 */
using Stimulsoft.Report;

namespace ZalviMex.StiReportExtensions.Winform
{
    /// <summary>
    /// 组件的默认样式，InnerStyle 记录从默认模板的组件上取得的外观
    /// </summary>
    public class FutureComponentStyle
    {
        public string Name { get; set; }

        public StiStyle InnerStyle { get; set; }
    }
}
