/*
 * Builds new design templates whose name, alias and description are all set to the given report
 * name. A template is either blank or parsed from an existing file read through FileService.
 */
using System;
using ZalviMex.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.StiReportExtensions.Winform;
using ZalviMex.Viewer.Interfaces.Services;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    /// <summary>
    /// 报表模板内容生成器
    /// </summary>
    public class ReportTemplateContentGenerator:IReportTemplateContentGenerator
    {
        /// <summary>
        /// 获取或设置报表模板文件服务
        /// </summary>
        public IReportTemplateFileService FileService { get; set; }

        /// <summary>
        /// 根据默认模板生成一个报表模板
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IReportDesignTemplate GenerateDefault(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                // An empty name is rejected with the same exception type as a null one.
                throw new ArgumentNullException("name");
            }
            var template = new ZalviMexDesignTemplate();
            template.ReportName = name;
            template.ReportAlias = name;
            template.ReportDescription = name;
            return template;
        }

        /// <summary>
        /// 根据指定的模板路径生成一个报表模板
        /// </summary>
        /// <param name="name"></param>
        /// <param name="templatePath"></param>
        /// <returns></returns>
        public IReportDesignTemplate GenerateFromTemplate(string name, string templatePath)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            var template = new ZalviMexDesignTemplate();
            // templatePath is relative to the template root. ReadContent throws on an empty path
            // or a missing file before any parsing starts. FileService must be assigned first.
            var content = FileService.ReadContent(templatePath);
            try
            {
                template.LoadFromString(content);
            }
            catch
            {
                // Any parse failure is replaced by a ZalviMexException carrying a user-facing
                // message, and the original exception is dropped.
                throw new ZalviMexException("导入的文件格式不正确！");
            }
            // The names are set after loading, so they override whatever names the loaded file
            // contained.
            template.ReportName = name;
            template.ReportAlias = name;
            template.ReportDescription = name;
            return template;
        }
    }
}
