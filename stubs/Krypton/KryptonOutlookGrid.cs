// Stand-in for KryptonOutlookGrid (library not available): a DataGridView that shows a tree of
// OutlookGridRows, each followed by its expanded child nodes, and a text column indented by depth.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace JDHSoftware.Krypton.Toolkit.KryptonOutlookGrid
{
    /// <summary>
    /// 树状表格：显示指定的顶层行及其展开的子节点
    /// </summary>
    public class KryptonOutlookGrid : DataGridView
    {
        private List<OutlookGridRow> _rows = new List<OutlookGridRow>();

        public KryptonOutlookGrid()
        {
            // Only the assigned rows are shown; a row the user adds would belong to no tree.
            AllowUserToAddRows = false;
        }

        public OutlookGridGroupCollection GroupCollection { get; set; }

        public int PreviousSelectedGroupRow { get; set; }

        public bool ShowLines { get; set; }

        /// <summary>
        /// 指定顶层行，Fill 时显示
        /// </summary>
        public void AssignRows(List<OutlookGridRow> rows)
        {
            _rows = rows;
        }

        /// <summary>
        /// 显示顶层行，每行后跟其展开的子节点（深度优先）
        /// </summary>
        public void Fill()
        {
            Rows.Clear();
            foreach (var row in _rows)
            {
                AddWithNodes(row);
            }
        }

        /// <summary>
        /// 展开所有节点并重新显示
        /// </summary>
        public void ExpandAllNodes()
        {
            foreach (var row in _rows)
            {
                Expand(row);
            }
            Fill();
        }

        public void ClearInternalRows()
        {
            _rows = new List<OutlookGridRow>();
            Rows.Clear();
        }

        public void ClearEverything()
        {
            ClearInternalRows();
            Columns.Clear();
        }

        private void AddWithNodes(OutlookGridRow row)
        {
            Rows.Add(row);
            if (row.IsExpanded)
            {
                foreach (var node in row.Nodes)
                {
                    AddWithNodes(node);
                }
            }
        }

        private static void Expand(OutlookGridRow row)
        {
            row.IsExpanded = true;
            foreach (var node in row.Nodes)
            {
                Expand(node);
            }
        }
    }

    /// <summary>
    /// 树状表格的行，Nodes 为其子节点
    /// </summary>
    public class OutlookGridRow : DataGridViewRow
    {
        public OutlookGridRow()
        {
            Nodes = new OutlookGridRowNodeCollection(this);
        }

        public OutlookGridRowNodeCollection Nodes { get; private set; }

        public OutlookGridRow ParentNode { get; set; }

        public bool IsExpanded { get; set; }

        /// <summary>
        /// 节点深度，顶层为 0
        /// </summary>
        public int NodeLevel => ParentNode == null ? 0 : ParentNode.NodeLevel + 1;

        public override object Clone()
        {
            // The base copies every field; the copy gets a node list of its own instead of
            // sharing this row's.
            var row = (OutlookGridRow)base.Clone();
            row.Nodes = new OutlookGridRowNodeCollection(row);
            return row;
        }
    }

    /// <summary>
    /// 子节点集合，加入的节点以所属行为父节点
    /// </summary>
    public class OutlookGridRowNodeCollection : Collection<OutlookGridRow>
    {
        private readonly OutlookGridRow _owner;

        public OutlookGridRowNodeCollection(OutlookGridRow owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, OutlookGridRow item)
        {
            item.ParentNode = _owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// 分组集合
    /// </summary>
    public class OutlookGridGroupCollection
    {
    }
}

namespace JDHSoftware.Krypton.Toolkit.KryptonOutlookGrid.CustomColumns
{
    /// <summary>
    /// 树状文本列
    /// </summary>
    public class KryptonDataGridViewTreeTextColumn : DataGridViewTextBoxColumn
    {
        public KryptonDataGridViewTreeTextColumn()
        {
            CellTemplate = new KryptonDataGridViewTreeTextCell();
        }
    }

    /// <summary>
    /// 树状文本单元格，按行的深度缩进
    /// </summary>
    public class KryptonDataGridViewTreeTextCell : DataGridViewTextBoxCell
    {
        private const int IndentWidth = 20;

        /// <summary>
        /// 按所在行的节点深度设置左边距
        /// </summary>
        public void UpdateStyle()
        {
            var level = (OwningRow as OutlookGridRow)?.NodeLevel ?? 0;
            var padding = Style.Padding;
            padding.Left = level * IndentWidth;
            Style.Padding = padding;
        }
    }
}
