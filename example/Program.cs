/*
 * Points the work path at the first argument or WorkData and creates that folder, then sets the
 * role. Through AppContext.CURRENT services it adds a top-level group and a report in it, printing
 * each result or business error. It ends by showing a table design editor with a three-column
 * layout in which two columns sit under 金额.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZalviMex.Designer.Interfaces.InputModels;
using ZalviMex.Infrastructure.Helpers;
using ZalviMex.Mars.Models;
using ZalviMex.Models;
using ZalviMex.Models.Settings.TableDesign;
using ZalviMex.SharedUI.Winform.Controls.TableSetting;
using ZalviMex.Viewer.Interfaces.Services;
using AppContext = ZalviMex.Infrastructure.AppContext;

namespace ZalviMex.Example
{
    /// <summary>
    /// 调用方示例：在工作目录中添加报表分组和报表，然后显示制表设置控件
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // GetFullPath resolves a relative path against the current directory, which may differ
            // from the executable's folder.
            AppEnvironment.WorkPath = Path.GetFullPath(args.Length > 0 ? args[0] : "WorkData");
            // Does nothing if the folder already exists, so a rerun reuses it.
            Directory.CreateDirectory(AppEnvironment.WorkPath);
            MarsAppEnvironment.Role = Role.财务;

            var groupService = AppContext.CURRENT.Get<IReportDefinitionGroupService>();
            var templateManager = AppContext.CURRENT.Get<IReportTemplateManager>();
            try
            {
                var created = groupService.Add(null, new ReportDefinitionGroupInputModel { Name = "财务报表" });
                Console.WriteLine("分组：{0}（排序码 {1}）", created.DisplayName, created.SortCode);
            }
            catch (ZalviMexException ex)
            {
                Console.WriteLine(ex.Message);
            }
            // The group is looked up again instead of taken from created, so this still works when
            // Add threw. First throws if no top-level group has this name.
            var group = groupService.GetAll().First(x => x.ParentId == null && x.DisplayName == "财务报表");
            try
            {
                var report = templateManager.Add(group.Id, new ReportTemplateInputModel
                {
                    Definition = new ReportDefinitionInputModel { Name = "销售报表" }
                });
                Console.WriteLine("报表：{0}", report.Name);
                Console.WriteLine("模板文件：{0}", GetPathHelper.GetPath(report));
            }
            catch (ZalviMexException ex)
            {
                Console.WriteLine(ex.Message);
            }

            var control = new TableDesignEditControl { Dock = DockStyle.Fill };
            // By the rule documented on Cent, checking 数量 (Width 100, nothing saved) would give
            // 100 × 0.5 = 50. 单价 keeps its saved 80, and 数量 starts unchecked because Enable
            // defaults to false.
            control.ReportTableSettings = new ReportTableSetting
            {
                Cent = 0.5,
                Columns = new List<ColumnSetting>
                {
                    new ColumnSetting { Name = "金额", Alias = "金额", HasChild = true, Enable = true },
                    new ColumnSetting { Name = "单价", Alias = "单价", ParentName = "金额", Enable = true, IsNumber = true, Width = 160, WidthSet = 80 },
                    new ColumnSetting { Name = "数量", Alias = "数量", ParentName = "金额", Width = 100 }
                }
            };
            var form = new Form { Text = "制表设置", Width = 820, Height = 320 };
            form.Controls.Add(control);
            // Blocks until the form closes.
            Application.Run(form);
        }
    }
}
