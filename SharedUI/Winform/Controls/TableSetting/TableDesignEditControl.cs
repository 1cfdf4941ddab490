/*
 * A WinForms control that shows the column settings of a ReportTableSetting as a tree grid and
 * writes each cell edit straight back into the matching ColumnSetting. Assigning
 * ReportTableSettings runs ModelToView, which builds one ReportColumnGridRow per setting through
 * DevExtends.ToTreeGridRows and then fixes read-only and empty cells in InitRows. CellBeginEdit
 * decides which cells may be edited. CellValueChanged routes each new value through _cellWriteMap
 * by grid column Name. For the "Enable" checkbox it also swaps the width cell, passes the check
 * state down to child rows and pulls parent rows up through CheckParent, using childNeedChange so
 * that the two directions do not feed each other.
 */
using ComponentFactory.Krypton.Toolkit;
using ZalviMex.Models.Settings.TableDesign;
using ZalviMex.Models.Settings.TableDesign.Base;
using JDHSoftware.Krypton.Toolkit.KryptonOutlookGrid;
using JDHSoftware.Krypton.Toolkit.KryptonOutlookGrid.CustomColumns;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalviMex.SharedUI.Winform.Controls.TableSetting
{
    public class TableDesignEditControl : UserControl, ITableDesignEdit
    {
        #region 私有成员

        /// <summary>
        /// Keyed by grid column Name; every column built in SetupTreeGridView has a writer except
        /// "Alias", so changes in that column never reach the model.
        /// </summary>
        private Dictionary<string, Action<ColumnSetting, object>> _cellWriteMap;
        /// <summary>
        /// The display-text-to-enum maps feed the combo items, while GetValue fills cells from the
        /// reverse Constants maps, so both directions must hold the same texts for a stored value
        /// to match a combo item.
        /// </summary>
        private readonly Dictionary<string, FutureHorizontalAlignment> _strHorAlignmentMap = Constants.ZhStrHorAlignmentMap;
        private readonly Dictionary<FutureHorizontalAlignment, string> _horAlignmentStrMap = Constants.HorAlignmentZhStrMap;
        private readonly Dictionary<string, DecimalPlaces> _strDecimalPlacesMap = Constants.ZhStrDecimalPlacesMap;
        private readonly Dictionary<DecimalPlaces, string> _decimalPlacesStrMap = Constants.DecimalPlacesZhStrMap;
        /// <summary>
        /// The visibility of this column also serves as the stored value of UsingScenes.
        /// </summary>
        private DataGridViewColumn _columnIsNumber;
        private DataGridViewColumn _columnRemark;
        private DataGridViewColumn _colWidthPercent;
        private DataGridViewColumn _columnDecimalPlaces;
        private DataGridViewColumn _columnAlign;
        /// <summary>
        /// Stays null until ReportTableSettings is assigned, and CellValueChanged does nothing
        /// while it is null.
        /// </summary>
        private ReportTableSetting _reportSetting;
        /// <summary>
        /// Set to false only while CheckParent runs, so the CellValueChanged that a parent update
        /// raises does not copy the parent's value back down to all of its children.
        /// </summary>
        private Boolean childNeedChange = true;
        #endregion 私有成员

        #region ctor
        public TableDesignEditControl()
        {
            InitializeComponent();

            // The write map and the columns must exist before UsingScenes is set, because its
            // setter reads the column fields.
            CreateCellWriteMap();
            SetupTreeGridView();
            UsingScenes = Scenes.Design;

            //绑定事件
            futureTreeGridView1.CellValueChanged += FutureTreeGridView1_CellValueChanged;
            futureTreeGridView1.CellBeginEdit += FutureTreeGridView1_CellBeginEdit;
            futureTreeGridView1.CellContentClick += FutureTreeGridView1_CellContentClick;
        }
      
        /// <summary>
        /// Copying EditedFormattedValue into Value commits a checkbox click at once, so
        /// CellValueChanged fires on the click rather than when the cell loses focus.
        /// </summary>
        private void FutureTreeGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicking a header gives a row index of -1.
            if (e.RowIndex < 0)
            {
                return;
            }

            var cell = futureTreeGridView1[e.ColumnIndex, e.RowIndex];

            if (cell.OwningColumn.Name == "Enable")
            {
                cell.Value = cell.EditedFormattedValue;
            }
        }
        #endregion ctor

        #region 属性
        /// <summary>
        /// 标识当前使用场景
        /// </summary>
        [DefaultValue(Scenes.Design)]
        public Scenes UsingScenes
        {
            get
            {
                // The mode is read back from the IsNumber column's visibility, not kept in a
                // field.
                if (_columnIsNumber.Visible)
                {
                    return Scenes.Design;
                }

                return Scenes.View;
            }
            set
            {
                // In Design the IsNumber column is shown and the width and remark columns are
                // read-only; in View the IsNumber column is hidden and those two columns can be
                // edited.
                _columnIsNumber.Visible = value == Scenes.Design;
                _colWidthPercent.ReadOnly = value == Scenes.Design;
                _columnRemark.ReadOnly = value == Scenes.Design;
            }
        }
        #endregion 属性

        #region 私有方法
        /// <summary>
        /// 设置 TreeGridView 相关属性
        /// </summary>
        private void SetupTreeGridView()
        {
            this.futureTreeGridView1.ClearEverything();//清除历史数据

            //构建列
            var columns = new DataGridViewColumn[]
                {
                    new KryptonDataGridViewCheckBoxColumn
                    {
                        HeaderText = @"显示",
                        Name = "Enable",
                        SortMode = DataGridViewColumnSortMode.Programmatic,
                        Width = 40
                    },

                    //显示列别名（可以比原名更友好的显示，这里不再修改原名）
                    new KryptonDataGridViewTreeTextColumn
                    {
                        HeaderText = @"列名",
                        Name = "Alias",
                        SortMode = DataGridViewColumnSortMode.Programmatic,
                        Width = 240,
                        ReadOnly = true
                    },

                    this._columnIsNumber = new KryptonDataGridViewComboBoxColumn
                    {
                        HeaderText = @"数值类型",
                        Name = "IsNumber",
                        SortMode = DataGridViewColumnSortMode.Programmatic,
                        Width = 60,
                        DropDownStyle = ComboBoxStyle.DropDownList
                    },
                    this._columnDecimalPlaces = new KryptonDataGridViewComboBoxColumn
                    {
                        HeaderText = @"小数位数",
                        Name = "DecimalPlaces",
                        SortMode = DataGridViewColumnSortMode.Programmatic,
                        Width = 120,
                        DropDownStyle = ComboBoxStyle.DropDownList
                    },
                      this._colWidthPercent = new KryptonDataGridViewNumericUpDownColumn
                    {
                        HeaderText = @"列宽",
                        Name = "WidthSet",
                        SortMode = DataGridViewColumnSortMode.Programmatic,
                        Width = 60,
                        DecimalPlaces = 2,
                        Minimum = 0
                    },
                    this._columnAlign = new KryptonDataGridViewComboBoxColumn
                    {
                        HeaderText = @"水平对齐方式",
                        Name = "HorAlignment",
                        SortMode = DataGridViewColumnSortMode.Programmatic,
                        Width = 120,
                        DropDownStyle = ComboBoxStyle.DropDownList
                    },
                     this._columnRemark = new KryptonDataGridViewTextBoxColumn
                    {
                        HeaderText = @"备注",
                        Name = "Remark",
                        SortMode = DataGridViewColumnSortMode.Programmatic,
                        Width = 160
                    },
                };

            // 需要事先填充必要属性
            var numberCol = this._columnIsNumber as KryptonDataGridViewComboBoxColumn;
            // These two texts are the ones the IsNumber writer compares with and GetValue returns.
            numberCol.Items.AddRange("是", "否");
            var decimalCol = this._columnDecimalPlaces as KryptonDataGridViewComboBoxColumn;
            decimalCol.Items.AddRange(_strDecimalPlacesMap.Keys.ToArray());
            var alignCol = this._columnAlign as KryptonDataGridViewComboBoxColumn;
            alignCol.Items.AddRange(_strHorAlignmentMap.Keys.ToArray());

            // ReportColumnGridRow calls GetValue with each column Name in this order, so every
            // Name except "Alias" is also the name of the ColumnSetting property shown in that
            // column.
            this.futureTreeGridView1.Columns.AddRange(columns);
        }
        /// <summary>
        /// 加载指定数据
        /// </summary>
        private void LoadData(ReportTableSetting setting)
        {
            this.futureTreeGridView1.SuspendLayout();
            // Old rows are cleared first; the new rows are built against this grid so that their
            // cells line up with its columns.
            this.futureTreeGridView1.ClearInternalRows();
            var rows = setting.ToTreeGridRows(this.futureTreeGridView1);
            this.futureTreeGridView1.ResumeLayout();
            this.futureTreeGridView1.AssignRows(rows);
            this.futureTreeGridView1.Fill();
            // Children are added as nodes, so expanding every node makes all column settings
            // visible.
            this.futureTreeGridView1.ExpandAllNodes();
        }
        /// <summary>
        /// 单元格开始编辑
        /// </summary>
        private void FutureTreeGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var gridColumn = this.futureTreeGridView1.Columns[e.ColumnIndex];
            //如果修改的是【复选框】，则不管是否可以修改
            if (gridColumn.Name == "Enable")
            {
                return;
            }

            var row = this.futureTreeGridView1.Rows[e.RowIndex];
            // Only rows created from a ColumnSetting can be edited; any other kind of row is
            // cancelled here, except in the checkbox column.
            e.Cancel = !(row is ReportColumnGridRow);
            if (e.Cancel)
            {
                return;
            }

            // 选中的行会编辑这些列： 备注、小数位之类的
            // 其中小数位列，则需要根据  选中的ROW 判断 字段是否是为数值类型
            var columnRow = row as ReportColumnGridRow;

            var item = columnRow.ColumnSetting;// 获取数据
            // A decimal-places choice only applies to numeric columns, and IsNumber is read from
            // the model, which the IsNumber writer has already updated.
            if (gridColumn.Name == "DecimalPlaces" && !item.IsNumber)
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// 加载相关事件，用于绑定数据
        /// </summary>
        private void CreateCellWriteMap()
        {
            // Each writer turns a cell value into a property value; an unknown or null combo text
            // leaves DecimalPlaces and HorAlignment as they were, a width that does not parse (for
            // example null) leaves WidthSet alone, "12.5" sets 12.5, and any value that is not a
            // string sets Remark to null.
            _cellWriteMap = new Dictionary<string, Action<ColumnSetting, object>>
            {
                ["Enable"] = (m, val) => m.Enable = (Boolean)val,
                ["IsNumber"] = (m, val) => m.IsNumber = Object.Equals(val, "是"),
                ["DecimalPlaces"] = (m, val) => m.DecimalPlaces = val is string && _strDecimalPlacesMap.ContainsKey((string)val) ? _strDecimalPlacesMap[(string)val] : m.DecimalPlaces,
                ["WidthSet"] = (m, val) => { if (Double.TryParse(val?.ToString(), out var iv)) m.WidthSet = iv; },
                ["HorAlignment"] = (m, val) => m.HorAlignment = val is string && _strHorAlignmentMap.ContainsKey((string)val) ? _strHorAlignmentMap[(string)val] : m.HorAlignment,
                ["Remark"] = (m, val) => m.Remark = val as string,
            };
        }

        // 单击 复选框的情况决定子栏目是否选中
        private void FutureTreeGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Copies the clicked checkbox value to the row's direct children only.
            var dataGridViewColumn = this.futureTreeGridView1.Columns[e.ColumnIndex];
            var dataRow = this.futureTreeGridView1.Rows[e.RowIndex];

            var cell = this.futureTreeGridView1[e.ColumnIndex, e.RowIndex];

            var row = dataRow as OutlookGridRow;
            if (dataGridViewColumn.Name == "Enable" && row != null)
            {
                // 复选框
                var isChecked = (Boolean)cell.Value;
                // 子列的 复选框 也需要修改
                for (int i = 0; i < row.Nodes.Count; i++)
                {
                    row.Nodes[i].Cells[e.ColumnIndex].Value = isChecked;
                }
            }
        }
        /// <summary>
        /// 单元格的值改变
        /// </summary>
        private void FutureTreeGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Value changes raised before a setting is assigned are ignored.
            if (this._reportSetting == null)
            {
                return;
            }
            var dataGridViewColumn = this.futureTreeGridView1.Columns[e.ColumnIndex];
            var dataGridViewRow = this.futureTreeGridView1.Rows[e.RowIndex];

            var cell = this.futureTreeGridView1[e.ColumnIndex, e.RowIndex];

            var columnKey = dataGridViewColumn.Name;
            // Columns without a writer, such as "Alias", stop here.
            if (!_cellWriteMap.ContainsKey(columnKey))
            {
                return;
            }

            var row = dataGridViewRow as OutlookGridRow;
            if (dataGridViewColumn.Name == "Enable" && row != null)
            {
                // 复选框
                var isChecked = (Boolean)cell.Value;

                var widthCell = row.Cells[_colWidthPercent.Index];
                var setting = (dataGridViewRow as ReportColumnGridRow)?.ColumnSetting;
                // Only leaf columns swap their width cell; parent rows keep the empty, read-only
                // width cell that InitRows gave them.
                if (!setting.HasChild)
                {
                    if (isChecked && setting != null)
                    {
                        // 选中时恢复之前的列宽，否则按比例计算
                        var width = setting.Width * (_reportSetting.Cent == 0 ? 1 : _reportSetting.Cent);
                        widthCell.Value = widthCell.Tag == null ? width : widthCell.Tag;
                        widthCell.ReadOnly = false;
                        setting.WidthSet = Convert.ToDouble(widthCell.Value);
                    }
                    else
                    {
                        // 取消选中时记下当前列宽
                        widthCell.Tag = widthCell.Value;
                        // Clearing the cell and setting WidthSet to 0 marks the column as hidden;
                        // InitRows shows any setting with WidthSet 0 as an empty, read-only width
                        // cell.
                        widthCell.Value = null;
                        widthCell.ReadOnly = true;
                        setting.WidthSet = 0;
                    }
                }

                // 而 子列的 复选框 也需要修改
                // 递归选择
                if (childNeedChange)
                {
                    // Setting each child's value raises that child's own CellValueChanged, which
                    // passes the value on to its own children, so the whole subtree follows.
                    for (int i = 0; i < row.Nodes.Count; i++)
                    {
                        row.Nodes[i].Cells[e.ColumnIndex].Value = isChecked;
                    }
                }

                childNeedChange = false;
                // CheckParent changes the parent cell, whose handler calls CheckParent in turn, so
                // the update climbs to the root before the flag is restored.
                CheckParent(row, e.ColumnIndex);
                childNeedChange = true;
            }

            // The checkbox path falls through to here, so Enable is also written to the model.
            var columnSetting = (dataGridViewRow as ReportColumnGridRow)?.ColumnSetting;//输出数据行，把对应数据写入到PrintModel
            if (columnSetting == null)
            {
                return;
            }

            _cellWriteMap[columnKey](columnSetting, cell.Value);

            if (dataGridViewColumn.Name == "IsNumber")
            {
                // The new text goes back through this handler and sets DecimalPlaces through the
                // map; clearing the cell leaves the stored DecimalPlaces unchanged.
                dataGridViewRow.Cells[_columnDecimalPlaces.Index].Value = columnSetting.IsNumber ? "两位小数" : null;
            }
        }

        /// <summary>
        /// A parent is checked if at least one child is checked, and unchecked only when none are;
        /// for example, 1 checked child out of 3 gives true, and 0 out of 3 gives false.
        /// </summary>
        private void CheckParent(OutlookGridRow row, int index)
        {
            if (row.ParentNode == null)
            {
                return;
            }

            var checkedCount = 0;
            var uncheckedCount = 0;

            for (var i = 0; i < row.ParentNode.Nodes.Count; i++)
            {
                // Parsing the ToString form accepts both a real bool and the "True"/"False" text
                // that GetValue puts into freshly built cells.
                if (Boolean.Parse(row.ParentNode.Nodes[i].Cells[index].Value.ToString()))
                {
                    checkedCount++;
                }
                else
                {
                    uncheckedCount++;
                }
            }

            if (checkedCount > 0)
            {
                row.ParentNode.Cells[index].Value = true;
                return;
            }

            if (uncheckedCount == row.ParentNode.Nodes.Count)
            {
                row.ParentNode.Cells[index].Value = false;
            }
        }
        /// <summary>
        /// Must run after LoadData, because it walks the rows already in the grid; values set here
        /// pass through CellValueChanged, and the null written to the remark of a parent row clears
        /// its Remark.
        /// </summary>
        private void InitRows()
        {
            var rows = this.futureTreeGridView1.Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                var row = rows[i] as ReportColumnGridRow;

                if (row != null)
                {
                    // Parent rows only group their children, so their detail cells are emptied and
                    // locked.
                    if (row.ColumnSetting.HasChild)
                    {
                        row.Cells[_columnDecimalPlaces.Index].Value = null;
                        row.Cells[_columnDecimalPlaces.Index].ReadOnly = true;
                        row.Cells[_columnRemark.Index].Value = null;
                        row.Cells[_columnRemark.Index].ReadOnly = true;
                        row.Cells[_colWidthPercent.Index].Value = null;
                        row.Cells[_colWidthPercent.Index].ReadOnly = true;
                        row.Cells[_columnAlign.Index].Value = null;
                        row.Cells[_columnAlign.Index].ReadOnly = true;
                    }
                    // A WidthSet of 0 means the column is not shown, so its width cannot be edited
                    // until Enable is checked again.
                    if (row.ColumnSetting.WidthSet == 0)
                    {
                        row.Cells[_colWidthPercent.Index].Value = null;
                        row.Cells[_colWidthPercent.Index].ReadOnly = true;
                    }
                    else
                    {
                        row.Cells[_colWidthPercent.Index].ReadOnly = false;
                    }
                }
            }
        }
        #endregion 私有方法
        public ReportTableSetting ReportTableSettings
        {
            get
            {
                // Edits are written into the ColumnSetting objects as they happen, so the returned
                // object already holds them.
                this.ViewToModel();
                return _reportSetting;
            }
            set
            {
                _reportSetting = value;
                // Assigning null stores it but leaves the grid as it was.
                this.ModelToView();
            }
        }

        #region 视图和模型转换

        private void ViewToModel()
        {
            // The model is updated cell by cell in CellValueChanged, so this only checks for a
            // missing setting.
            if (this._reportSetting == null)
            {
                return;
            }
        }

        private void ModelToView()
        {
            if (this._reportSetting == null)
            {
                return;
            }
            //加载数据
            LoadData(_reportSetting);
            InitRows();
        }
        #endregion 视图和模型转换

        #region 扩展类
        /// <summary>
        /// 支持的使用场景
        /// </summary>
        public enum Scenes
        {
            Design,
            View
        }
        #endregion 扩展类

        #region 设计器生成代码
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            JDHSoftware.Krypton.Toolkit.KryptonOutlookGrid.OutlookGridGroupCollection outlookGridGroupCollection1 = new JDHSoftware.Krypton.Toolkit.KryptonOutlookGrid.OutlookGridGroupCollection();
            this.futureTreeGridView1 = new ZalviMex.SharedUI.Winform.Controls.TableSetting.FutureTreeGridView();
            ((System.ComponentModel.ISupportInitialize)(this.futureTreeGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // futureTreeGridView1
            // 
            this.futureTreeGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.futureTreeGridView1.GroupCollection = outlookGridGroupCollection1;
            this.futureTreeGridView1.Location = new System.Drawing.Point(0, 0);
            this.futureTreeGridView1.Name = "futureTreeGridView1";
            this.futureTreeGridView1.PreviousSelectedGroupRow = -1;
            this.futureTreeGridView1.ShowLines = false;
            this.futureTreeGridView1.Size = new System.Drawing.Size(390, 601);
            this.futureTreeGridView1.TabIndex = 0;
            // 
            // TableDesignEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.futureTreeGridView1);
            this.Name = "TableDesignEditControl";
            this.Size = new System.Drawing.Size(390, 601);
            ((System.ComponentModel.ISupportInitialize)(this.futureTreeGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private FutureTreeGridView futureTreeGridView1;

        #endregion 设计器生成代码
    }

    #region 扩展方法

    internal static class DevExtends
    {
        /// <summary>
        /// 列配置转为表格行
        /// </summary>
        internal static List<OutlookGridRow> ToTreeGridRows(this ReportTableSetting report, KryptonOutlookGrid grid)
        {
            // Settings are indexed by Name; two columns with the same Name make ToDictionary
            // throw.
            var childColumnDics = report.Columns.ToDictionary(
                c => c.Name, c => new ReportColumnGridRow(grid, c));
            foreach (var item in childColumnDics)
            {
                // 有父级将作为子节点加入，否则会被当作普通节点处理
                var parentColumnKey = item.Value.ColumnSetting.ParentName;
                // A ParentName that names no column attaches nothing, and because it is not empty
                // the row is not returned at top level either, so that row does not appear in the
                // grid.
                if (parentColumnKey != null && childColumnDics.ContainsKey(parentColumnKey))
                {
                    childColumnDics[parentColumnKey].Nodes.Add(item.Value);
                }
            }
            // 获取最上层的父级 作为最终 添加
            var list = childColumnDics.Where(d => string.IsNullOrEmpty(d.Value.ColumnSetting.ParentName))
                .Select(d => d.Value)
                .ToList<OutlookGridRow>();
            // 使所有的 TreeText 强制显示为 树状
            var textCol = grid.Columns["Alias"].Index;
            // Every row, child rows included, gets the tree style in its Alias cell.
            foreach (var row in childColumnDics.Values)
            {
                (row.Cells[textCol] as KryptonDataGridViewTreeTextCell).UpdateStyle();
            }
            return list;
        }
        /// <summary>
        /// 根据属性名反射获取相应的值
        /// </summary>
        internal static string GetValue(this ColumnSetting setting, string propertyName)
        {
            // Property lookup uses the grid column Name; a Name with no matching property gives an
            // empty cell.
            var property = TypeDescriptor.GetProperties(setting)[propertyName];
            if (property == null) return null;

            if (property.Name == nameof(setting.DecimalPlaces))
            {
                // Non-numeric columns show an empty decimal-places cell.
                if (setting.IsNumber == false) return null;

                return Constants.DecimalPlacesZhStrMap[(DecimalPlaces)property.GetValue(setting)];
            }

            if (property.Name == nameof(setting.HorAlignment))
            {
                return Constants.HorAlignmentZhStrMap[(FutureHorizontalAlignment)property.GetValue(setting)];
            }

            if (property.Name == nameof(setting.IsNumber))
            {
                // Returns the same texts as the IsNumber combo items.
                if (setting.IsNumber == false) return "否";

                return "是";
            }

            // Any other property shows its ToString text, so a bool Enable becomes "True" or
            // "False".
            return property.GetValue(setting)?.ToString();
        }
    }
    #endregion

    public class ReportColumnGridRow : OutlookGridRow
    {
        /// <summary>
        /// The setting is kept in the row's Tag, so the row can be mapped back to the model in the
        /// grid event handlers.
        /// </summary>
        public ReportColumnGridRow(KryptonOutlookGrid grid, ColumnSetting setting)
        {
            //将 ColumnSetting 作为行的 Tag
            this.ColumnSetting = setting;
            // One display value per grid column, in column order, so the grid must already have
            // its columns when a row is built.
            var values = grid.Columns.OfType<DataGridViewColumn>().Select(r => setting.GetValue(r.Name)).ToArray();
            this.CreateCells(grid, values);
        }

        public ColumnSetting ColumnSetting
        {
            get => this.Tag as ColumnSetting;
            set => this.Tag = value;
        }
    }
}
