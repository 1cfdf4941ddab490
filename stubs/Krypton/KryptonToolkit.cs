// Stand-in for the Krypton Toolkit's DataGridView column types (library not available): plain
// WinForms columns that keep the few settings the table design grid gives them.
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    /// <summary>
    /// 复选框列
    /// </summary>
    public class KryptonDataGridViewCheckBoxColumn : DataGridViewCheckBoxColumn
    {
    }

    /// <summary>
    /// 下拉框列
    /// </summary>
    public class KryptonDataGridViewComboBoxColumn : DataGridViewComboBoxColumn
    {
        public ComboBoxStyle DropDownStyle { get; set; } = ComboBoxStyle.DropDown;

        public override object Clone()
        {
            var column = (KryptonDataGridViewComboBoxColumn)base.Clone();
            column.DropDownStyle = DropDownStyle;
            return column;
        }
    }

    /// <summary>
    /// 数值列，编辑时用文本框
    /// </summary>
    public class KryptonDataGridViewNumericUpDownColumn : DataGridViewTextBoxColumn
    {
        public int DecimalPlaces { get; set; }

        public decimal Minimum { get; set; }

        public override object Clone()
        {
            var column = (KryptonDataGridViewNumericUpDownColumn)base.Clone();
            column.DecimalPlaces = DecimalPlaces;
            column.Minimum = Minimum;
            return column;
        }
    }

    /// <summary>
    /// 文本列
    /// </summary>
    public class KryptonDataGridViewTextBoxColumn : DataGridViewTextBoxColumn
    {
    }
}
