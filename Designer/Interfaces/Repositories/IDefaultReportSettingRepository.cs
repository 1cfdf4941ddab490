/*
 * Declares setting a default report setting under a string key and clearing the stored defaults.
 */
using ZalviMex.Models.Settings;

namespace ZalviMex.Designer.Interfaces.Repositories
{
    public interface IDefaultReportSettingRepository<T>
        where T : class, IReportSettings, new()
    {
        void SetDefault(string key, T setting);
        void Clear();
    }
}
