/*
 * One column of a table layout. Columns form a tree because a column's ParentName matches another
 * column's Name, and each column carries options for display, numeric formatting, width and
 * alignment.
 */
using ZalviMex.Models.Settings.TableDesign.Base;

namespace ZalviMex.Models.Settings.TableDesign
{
    /// <summary>
    /// 列设置，ParentName 指向父列的 Name
    /// </summary>
    public class ColumnSetting
    {
        public string Name { get; set; }
        public string ParentName { get; set; }
        public string Alias { get; set; }
        /// <summary>是否显示</summary>
        public bool Enable { get; set; }
        public bool IsNumber { get; set; }
        public DecimalPlaces DecimalPlaces { get; set; }
        /// <summary>设置的列宽，0 表示不显示</summary>
        public double WidthSet { get; set; }
        /// <summary>原始列宽</summary>
        public double Width { get; set; }
        public FutureHorizontalAlignment HorAlignment { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Set apart from the ParentName links; in the example it is true on the column that the
        /// child columns point to.
        /// </summary>
        public bool HasChild { get; set; }
    }
}
