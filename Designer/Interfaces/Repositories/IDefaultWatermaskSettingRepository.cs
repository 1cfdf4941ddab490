/*
 * Declares saving one watermark setting as the default; no key is passed.
 */
using ZalviMex.Models.Settings;

namespace ZalviMex.Designer.Interfaces.Repositories
{
    public interface IDefaultWatermaskSettingRepository
    {
        void SetDefault(WatermarkSetting setting);
    }
}
