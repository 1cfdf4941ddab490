/*
 * Contract for report settings that can be compared by value and copied.
 */
namespace ZalviMex.Models.Settings
{
    /// <summary>
    /// 报表设置，可按值比较与复制
    /// </summary>
    public interface IReportSettings
    {
        bool Equals(IReportSettings setting);
        IReportSettings Clone();
    }
}
