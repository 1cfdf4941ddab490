/*
 * Footer settings with no fields. Any instance of exactly this type (not a subclass) counts as
 * equal, and Clone returns a new empty instance.
 */
namespace ZalviMex.Models.Settings.TableFooter
{
    /// <summary>
    /// 表脚设置
    /// </summary>
    public class TableFooterReportSetting : IReportSettings
    {
        public bool Equals(IReportSettings setting)
        {
            return setting != null && setting.GetType() == GetType();
        }

        public IReportSettings Clone()
        {
            return new TableFooterReportSetting();
        }
    }
}
