using ZalviMex.Models.Settings.TableDesign;

namespace ZalviMex.SharedUI.Winform.Controls.TableSetting
{
    /// <summary>
    /// 制表编辑控件的统一接口
    /// </summary>
    public interface ITableDesignEdit
    {
        /// <summary>
        /// 打印设置
        /// </summary>
        ReportTableSetting ReportTableSettings { get; set; }
    }
}
