using System.Collections.Generic;

namespace ZalviMex.Models.Settings.TableDesign
{
    /// <summary>
    /// 制表设置
    /// </summary>
    public class ReportTableSetting
    {
        public List<ColumnSetting> Columns { get; set; } = new List<ColumnSetting>();
        /// <summary>
        /// 列宽比例：勾选没有保存列宽的列时，列宽为 Width × Cent（0 按 1 计）
        /// </summary>
        public double Cent { get; set; }
    }
}
