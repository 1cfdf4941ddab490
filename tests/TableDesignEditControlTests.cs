/*
 * Hosts TableDesignEditControl in a shown form and binds a three-column table setting. The tests
 * then drive the FutureTreeGridView inside the control by setting cell values and by starting and
 * ending edits. They check that each change is written back to the same ColumnSetting objects,
 * that a parent's tick follows its children, and which cells each scene lets the user edit.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using JDHSoftware.Krypton.Toolkit.KryptonOutlookGrid;
using Xunit;
using ZalviMex.Models.Settings.TableDesign;
using ZalviMex.Models.Settings.TableDesign.Base;
using ZalviMex.SharedUI.Winform.Controls.TableSetting;
using Scenes = ZalviMex.SharedUI.Winform.Controls.TableSetting.TableDesignEditControl.Scenes;

namespace ZalviMex.Tests
{
    public class TableDesignEditControlTests
    {
        /// <summary>
        /// 金额 with children 单价 (shown, numeric, width 80 of 160) and 数量 (hidden), in a shown
        /// form; rows 0, 1, 2 are 金额, 单价, 数量.
        /// </summary>
        private static void WithControl(Action<TableDesignEditControl, DataGridView, ReportTableSetting> test)
        {
            var setting = new ReportTableSetting { Cent = 0.5 };
            setting.Columns.Add(new ColumnSetting { Name = "金额", Alias = "金额", HasChild = true, Enable = true });
            setting.Columns.Add(new ColumnSetting { Name = "单价", Alias = "单价", ParentName = "金额", Enable = true, IsNumber = true, DecimalPlaces = DecimalPlaces.Round2, Width = 160, WidthSet = 80 });
            setting.Columns.Add(new ColumnSetting { Name = "数量", Alias = "数量", ParentName = "金额", Width = 100 });
            using (var form = new Form())
            {
                var control = new TableDesignEditControl();
                form.Controls.Add(control);
                // The form is shown before binding so that the grid exists as a live control and
                // edits can be started on it.
                form.Show();
                control.ReportTableSettings = setting;
                test(control, control.Controls.OfType<FutureTreeGridView>().Single(), setting);
            }
        }

        private static object[] Column(DataGridView grid, string name) =>
            grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[name].Value).ToArray();

        /// <summary>
        /// BeginEdit returns false when the cell cannot go into edit mode. EndEdit then commits or
        /// cancels whatever edit did start.
        /// </summary>
        private static bool CanEdit(DataGridView grid, DataGridViewCell cell)
        {
            grid.CurrentCell = cell;
            var editing = grid.BeginEdit(false);
            grid.EndEdit();
            return editing;
        }

        [Fact]
        public void LoadsTheTreeAndWritesEditsBack()
        {
            WithControl((control, grid, setting) =>
            {
                var parent = (OutlookGridRow)grid.Rows[0];
                Assert.Equal(new object[] { "金额", "单价", "数量" }, Column(grid, "Alias"));
                Assert.All(new[] { 1, 2 }, i => Assert.Same(parent, ((OutlookGridRow)grid.Rows[i]).ParentNode));
                // The grid shows the enum as its display text and the width as a string. Both are
                // null where they do not apply.
                Assert.Equal(new object[] { null, "两位小数", null }, Column(grid, "DecimalPlaces"));
                Assert.Equal(new object[] { null, "80", null }, Column(grid, "WidthSet"));
                // The hidden column's width cannot be set.
                Assert.True(grid.Rows[2].Cells["WidthSet"].ReadOnly);
                Assert.All(new[] { "DecimalPlaces", "Remark", "WidthSet", "HorAlignment" }, name =>
                {
                    Assert.Null(parent.Cells[name].Value);
                    Assert.True(parent.Cells[name].ReadOnly);
                });

                var row = grid.Rows[1];
                row.Cells["HorAlignment"].Value = "居中";
                row.Cells["Remark"].Value = "含税";
                row.Cells["WidthSet"].Value = "90";
                Assert.Same(setting, control.ReportTableSettings);
                var price = setting.Columns[1];
                Assert.Equal((FutureHorizontalAlignment.Center, "含税", 90.0), (price.HorAlignment, price.Remark, price.WidthSet));

                // Decimal places can be edited only on the numeric row. Width cannot be edited in
                // the default scene.
                Assert.Equal((false, true), (CanEdit(grid, grid.Rows[2].Cells["DecimalPlaces"]), CanEdit(grid, row.Cells["DecimalPlaces"])));
                Assert.False(CanEdit(grid, row.Cells["WidthSet"]));

                // View hides IsNumber and makes width and remark editable. Design does the
                // reverse.
                control.UsingScenes = Scenes.View;
                Assert.Equal((false, true, true), (grid.Columns["IsNumber"].Visible, CanEdit(grid, row.Cells["WidthSet"]), CanEdit(grid, row.Cells["Remark"])));
                control.UsingScenes = Scenes.Design;
                Assert.Equal((true, false, false), (grid.Columns["IsNumber"].Visible, CanEdit(grid, row.Cells["WidthSet"]), CanEdit(grid, row.Cells["Remark"])));
            });
        }

        [Fact]
        public void TicksKeepTheWidthAndTheParentFollowsItsChildren()
        {
            WithControl((control, grid, setting) =>
            {
                var amount = setting.Columns[0];
                var price = setting.Columns[1];
                var quantity = setting.Columns[2];
                var priceWidth = grid.Rows[1].Cells["WidthSet"];
                priceWidth.Value = "90";
                control.UsingScenes = Scenes.View;
                grid.CurrentCell = priceWidth;
                grid.BeginEdit(false);
                // Text that is not a number is rejected. The edit still ends, and the cell keeps
                // 90, now held as a decimal.
                grid.EditingControl.Text = "abc";
                grid.EndEdit();
                Assert.Equal((false, 90m), (grid.IsCurrentCellInEditMode, priceWidth.Value));

                grid.Rows[1].Cells["Enable"].Value = false;
                // A click's tick is committed once more when the cell loses focus.
                grid.Rows[1].Cells["Enable"].Value = false;
                // Unticking clears the width to 0 and makes the cell blank and read-only. The
                // parent is unticked too, since its other child is also unticked. Ticking again
                // brings back 90.
                Assert.Equal((0.0, false, null, true), (price.WidthSet, amount.Enable, priceWidth.Value, priceWidth.ReadOnly));
                grid.Rows[1].Cells["Enable"].Value = true;
                Assert.Equal((90.0, true, 90m, false), (price.WidthSet, amount.Enable, priceWidth.Value, priceWidth.ReadOnly));

                grid.Rows[2].Cells["Enable"].Value = true;
                Assert.Equal((true, 50.0), (quantity.Enable, quantity.WidthSet));

                // A tick on the parent is passed down to every child.
                grid.Rows[0].Cells["Enable"].Value = false;
                Assert.Equal((false, false, false), (amount.Enable, price.Enable, quantity.Enable));
                grid.Rows[0].Cells["Enable"].Value = true;
                Assert.Equal((true, true, true), (amount.Enable, price.Enable, quantity.Enable));
            });
        }

        [Fact]
        public void NumericFlagSetsDecimalPlaces()
        {
            WithControl((control, grid, setting) =>
            {
                var quantity = setting.Columns[2];
                var cells = grid.Rows[2].Cells;
                // "是" marks the column as numeric and sets two decimal places by default. "否"
                // clears the displayed decimal places.
                cells["IsNumber"].Value = "是";
                Assert.Equal((true, DecimalPlaces.Round2, "两位小数"), (quantity.IsNumber, quantity.DecimalPlaces, cells["DecimalPlaces"].Value));
                cells["IsNumber"].Value = "否";
                Assert.Equal((false, null), (quantity.IsNumber, cells["DecimalPlaces"].Value));
            });
        }
    }
}
