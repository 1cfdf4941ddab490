using JDHSoftware.Krypton.Toolkit.KryptonOutlookGrid;

namespace ZalviMex.SharedUI.Winform.Controls.TableSetting
{
    /// <summary>
    /// 制表设置使用的树状表格
    /// </summary>
    public class FutureTreeGridView : KryptonOutlookGrid
    {
    }
}
