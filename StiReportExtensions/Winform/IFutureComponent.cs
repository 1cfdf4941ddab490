/*
 * Marks report components that can choose whether default template styling applies.
 */
namespace ZalviMex.StiReportExtensions.Winform
{
    /// <summary>
    /// 可以应用默认模板样式的组件
    /// </summary>
    public interface IFutureComponent
    {
        bool ApplyDefaultTemplateStyle { get; set; }
    }
}
