// Stand-in for the Krypton Toolkit's DataGridView column types (library not available): plain
// WinForms columns that keep the few settings the table design grid gives them; the number
// column takes only numbers, as the real one does.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    /// <summary>
    /// 复选框列
    /// </summary>
    public class KryptonDataGridViewCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public KryptonDataGridViewCheckBoxColumn()
        {
            CellTemplate = new KryptonDataGridViewCheckBoxCell();
        }
    }

    /// <summary>
    /// 复选框单元格：值保存为布尔值，值不变时不引发 CellValueChanged
    /// </summary>
    public class KryptonDataGridViewCheckBoxCell : DataGridViewCheckBoxCell
    {
        protected override bool SetValue(int rowIndex, object value)
        {
            // The check box is drawn and toggled only from a Boolean value, so a row filled with
            // the text of a Boolean still shows its tick and a click still flips it.
            if (value is string text && bool.TryParse(text, out var check))
            {
                value = check;
            }
            // Mono's grid reports every boxed Boolean as a change, and commits a clicked box once
            // more when the cell loses focus; neither is a change of the tick.
            if (Equals(Value, value))
            {
                return false;
            }
            return base.SetValue(rowIndex, value);
        }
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
        public KryptonDataGridViewNumericUpDownColumn()
        {
            CellTemplate = new KryptonDataGridViewNumericUpDownCell();
        }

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
    /// 数值单元格：只收数字，不低于列的 Minimum，按列的 DecimalPlaces 舍入；其他文本不改变原值
    /// </summary>
    public class KryptonDataGridViewNumericUpDownCell : DataGridViewTextBoxCell
    {
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
            TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            return decimal.TryParse(Convert.ToString(formattedValue), out var number) ? number : Value;
        }

        protected override bool SetValue(int rowIndex, object value)
        {
            var column = OwningColumn as KryptonDataGridViewNumericUpDownColumn;
            if (value != null && column != null)
            {
                if (!decimal.TryParse(Convert.ToString(value), out var number))
                {
                    return false;
                }
                value = Math.Round(Math.Max(number, column.Minimum), column.DecimalPlaces);
            }
            return base.SetValue(rowIndex, value);
        }
    }

    /// <summary>
    /// 文本列
    /// </summary>
    public class KryptonDataGridViewTextBoxColumn : DataGridViewTextBoxColumn
    {
    }
}
