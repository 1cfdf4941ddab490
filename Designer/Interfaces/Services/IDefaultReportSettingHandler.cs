/*
 * Declares handling a design template under a string key, and clearing the stored defaults.
 */
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Designer.Interfaces.Services
{
    public interface IDefaultReportSettingHandler
    {
        void Handle(string key, IReportDesignTemplate template);
        void ClearDefaults();
    }
}
