/*
 * Declares assigning a default setting of type T under a string key.
 */
using ZalviMex.Models.Settings;

namespace ZalviMex.Designer.Interfaces.Services
{
    public interface IDefaultReportSettingService<T>
        where T : class,IReportSettings, new()
    {
        void SetDefault(string key, T setting);
    }
}
