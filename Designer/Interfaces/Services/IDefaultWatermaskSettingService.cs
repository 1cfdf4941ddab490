/*
 * Declares setting the watermark default from a report design template, with no key.
 */
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Models.Settings;

namespace ZalviMex.Designer.Interfaces.Services
{
    public interface IDefaultWatermaskSettingService
    {
        void SetDefault(IReportDesignTemplate template);
    }
}
