/*
 * Extends the keyed default-setting service for table footer settings, adding lookup by key and
 * creation from a seed.
 */
using ZalviMex.Models.Settings.TableFooter;

namespace ZalviMex.Designer.Interfaces.Services
{
    public interface ITableFooterDefaultSettingService : IDefaultReportSettingService<TableFooterReportSetting>
    {
        TableFooterReportSetting GetDefault(string key);
        TableFooterReportSetting CreateDefaultBySeed();
    }
}
