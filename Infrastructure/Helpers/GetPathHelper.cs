/*
 * Builds a template path as WorkPath, ReportTemplates, then TemplatePath; a rooted TemplatePath
 * replaces the prefix.
 */
using System.IO;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Models;

namespace ZalviMex.Infrastructure.Helpers
{
    public static class GetPathHelper
    {
        public static string GetPath(ReportDefinition rd)
        {
            return Path.Combine(AppEnvironment.WorkPath, "ReportTemplates", rd.TemplatePath);
        }
    }
}
