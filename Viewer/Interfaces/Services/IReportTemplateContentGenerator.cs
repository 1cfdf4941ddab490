/*
 * Contract that creates a named design template either from defaults or from an existing template
 * path.
 */
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 报表模板内容生成器
    /// </summary>
    public interface IReportTemplateContentGenerator
    {
        IReportDesignTemplate GenerateDefault(string name);
        IReportDesignTemplate GenerateFromTemplate(string name, string templatePath);
    }
}
