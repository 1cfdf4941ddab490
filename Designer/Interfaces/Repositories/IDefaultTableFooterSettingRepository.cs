/*
 * Fixes the default-setting repository to table footer settings and adds reading a default back by
 * key.
 */
using ZalviMex.Models.Settings.TableFooter;

namespace ZalviMex.Designer.Interfaces.Repositories
{
    public interface IDefaultTableFooterSettingRepository : IDefaultReportSettingRepository<TableFooterReportSetting>
    {
        TableFooterReportSetting GetDefault(string key);
    }
}
