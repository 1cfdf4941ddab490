/*
 * Contract for getting and replacing the default design template and for applying its style to
 * another template.
 */
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 默认模板服务
    /// </summary>
    public interface IDefaultTemplateService
    {
        IReportDesignTemplate Get();
        void Set(IReportDesignTemplate template);
        void LoadTemplateStyle(IReportDesignTemplate template);
    }
}
