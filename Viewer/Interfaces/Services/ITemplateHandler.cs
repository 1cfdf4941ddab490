/*
 * Contract that applies chosen TemplateHandleStep flags to a design template, with a separate
 * Unhandle call.
 */
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 报表模板处理器
    /// </summary>
    public interface ITemplateHandler
    {
        void Handle(IReportDesignTemplate template, TemplateHandleStep steps);
        void Unhandle(IReportDesignTemplate template);
    }
}
