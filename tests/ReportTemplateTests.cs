/*
 * Covers report groups, report definitions and layout files through the services held by
 * AppContext. NewWork gives each test a new work folder, sets the static role and adds a two-level
 * group tree. Business-rule failures come back as ZalviMexException, whose messages are compared
 * as exact strings. Later steps in each test depend on the state built by the earlier ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZalviMex.Designer.Interfaces.InputModels;
using ZalviMex.Infrastructure.FileResolve;
using ZalviMex.Mars.Models;
using ZalviMex.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.StiReportExtensions.Winform;
using ZalviMex.StiReportExtensions.Winform.Components;
using ZalviMex.Viewer.Interfaces.Services;
using AppContext = ZalviMex.Infrastructure.AppContext;

namespace ZalviMex.Tests
{
    /// <summary>
    /// Report groups, report definitions and their layout files, each test in a fresh work folder.
    /// </summary>
    [Collection("WorkPath")]
    public class ReportTemplateTests
    {
        private static T Get<T>() where T : class => AppContext.CURRENT.Get<T>();

        /// <summary>
        /// Assert.Throws needs the exact ZalviMexException type. The message is returned so the
        /// caller can compare the text.
        /// </summary>
        private static string Message(Action action) => Assert.Throws<ZalviMexException>(action).Message;

        private static ReportTemplateInputModel Input(string name, string import = null) =>
            new ReportTemplateInputModel { Definition = new ReportDefinitionInputModel { Name = name }, ImportTemlatePath = import };

        /// <summary>
        /// A fresh work folder and role; returns the group 财务报表/月报.
        /// </summary>
        private static ReportDefinitionGroup NewWork(Role role = Role.财务)
        {
            AppEnvironment.WorkPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            MarsAppEnvironment.Role = role;
            var groups = Get<IReportDefinitionGroupService>();
            var root = groups.Add(null, new ReportDefinitionGroupInputModel { Name = "财务报表", Category = "A" });
            return groups.Add(root.Id, new ReportDefinitionGroupInputModel { Name = "月报" });
        }

        /// <summary>
        /// Only group, name and template path are carried over, so each Copy call gets a new object
        /// with no Id or sort index.
        /// </summary>
        private static ReportDefinition CopyOf(ReportDefinition rd) =>
            new ReportDefinition { GroupId = rd.GroupId, Name = rd.Name, TemplatePath = rd.TemplatePath };

        [Fact]
        public void GroupsAreAddedUpdatedListedAndDeleted()
        {
            var service = Get<IReportDefinitionGroupService>();
            var month = NewWork(Role.Unknown);
            // The Update_ file gets the two groups saved so far, which GetAllFromUpdate then reads
            // back.
            File.WriteAllText(Path.Combine(AppEnvironment.WorkPath, "Update_ReportDefinitionGroups.conf"), File.ReadAllText(Path.Combine(AppEnvironment.WorkPath, "ReportDefinitionGroups.conf")));
            Assert.Equal(2, service.GetAllFromUpdate().Count());
            var root = service.Get(month.ParentId.Value);
            var quarter = service.Add(root.Id, new ReportDefinitionGroupInputModel { Name = "季报" });
            var other = service.Add(null, new ReportDefinitionGroupInputModel { Name = "其他" });

            var saved = new JsonFileResolver().Resolve<List<ReportDefinitionGroup>>(Path.Combine(AppEnvironment.WorkPath, "ReportDefinitionGroups.conf"));
            // Sort codes use three digits per level in the order the groups were added. Roots get
            // 001 and 002, and the root's children get 001001 and 001002.
            Assert.Equal(new[] { "001", "001001", "001002", "002" }, saved.Select(g => g.SortCode));
            Assert.Equal("A", quarter.Category);
            Assert.Equal(new[] { "财务报表", "月报", "季报" }, service.GetByCategory("A").Where(g => g != other).Select(g => g.DisplayName));
            // No group has category B. The uncategorised root still comes back for it, so a query
            // returns groups without a category too.
            Assert.Equal(new[] { other }, service.GetByCategory("B"));

            Assert.Equal("名称已存在，请重新输入！", Message(() => service.Add(root.Id, new ReportDefinitionGroupInputModel { Name = "月报" })));
            // For Role.Unknown, 表脚 counts as a reserved name. After the role changes to 财务, the
            // same root name is accepted and typed StatementFooter, while 表眉 added under a parent
            // gets the Default type.
            Assert.Equal("不能使用系统预用目录名", Message(() => service.Add(null, new ReportDefinitionGroupInputModel { Name = "表脚" })));
            MarsAppEnvironment.Role = Role.财务;
            Assert.Equal(TempletType.StatementFooter, service.Add(null, new ReportDefinitionGroupInputModel { Name = "表脚" }).TempletType);
            Assert.Equal(TempletType.Default, service.Add(root.Id, new ReportDefinitionGroupInputModel { Name = "表眉" }).TempletType);

            quarter.DisplayName = "季度报表";
            // With "000" ahead of "001", the updated group comes first in GetAll.
            quarter.SortCode = "000";
            service.Update(quarter);
            Assert.Equal("季度报表", service.GetAll().First().DisplayName);
            MarsAppEnvironment.Role = Role.Unknown;
            other.DisplayName = "表眉";
            // The reserved-name check also runs on Update, and again depends on the role in force
            // at that moment.
            Assert.Equal("不能使用系统预用目录名", Message(() => service.Update(other)));
            service.Delete(month);
            Assert.Null(service.Get(month.Id));
            Assert.Equal(root.Id, new JsonFileResolver().Resolve<List<ReportDefinitionGroup>>(Path.Combine(AppEnvironment.WorkPath, "Update_ReportDefinitionGroups.conf")).Single().Id);
            // SaveItems replaces the whole stored list, so only the root is left.
            service.SaveItems(new List<ReportDefinitionGroup> { root });
            Assert.Equal(root.Id, service.GetAll().Single().Id);
        }

        [Fact]
        public void ReportsAreAddedWithLayoutsUpdatedMovedRecoveredAndLoaded()
        {
            var manager = Get<IReportTemplateManager>();
            var definitions = Get<IReportDefinitionService>();
            var files = Get<IReportTemplateFileService>();
            var month = NewWork();

            var sales = manager.Add(month.Id, Input("销售"));
            // The layout path joins the group names with the report name and ".mrt", relative to
            // the template root. The first report in a group gets SortIndex 1.
            Assert.Equal(Path.Combine("财务报表", "月报", "销售.mrt"), sales.TemplatePath);
            Assert.Equal(1, sales.SortIndex);
            Assert.Equal("销售", manager.Get(sales.Id).ReportName);

            // An imported layout keeps its plain values and components under the new name.
            var layout = new ZalviMexDesignTemplate { IsDefaultTemplate = true, DataHandleScript = "return data;" };
            layout.Pages[0].Components.Add(new FutureTableTitleBand { Name = "标题", ApplyDefaultTemplateStyle = true });
            var import = Path.Combine(AppEnvironment.WorkPath, "import.mrt");
            layout.Save(import);
            var profit = manager.Add(month.Id, Input("利润", import));
            Assert.Equal(2, profit.SortIndex);
            var loaded = (ZalviMexDesignTemplate)Get<IReportTemplateContentGenerator>().GenerateFromTemplate("利润", profit.TemplatePath);
            Assert.True(loaded.IsDefaultTemplate);
            Assert.Equal("return data;", loaded.DataHandleScript);
            var report = manager.Get(profit.Id);
            Assert.Equal("利润", report.ReportName);
            Assert.True(Assert.IsType<FutureTableTitleBand>(report.Pages[0].Components.Single()).ApplyDefaultTemplateStyle);

            // MoveDown swaps the two sort indexes so that profit comes first, and MoveUp swaps
            // them back.
            manager.MoveDown(sales, profit);
            Assert.Equal(new[] { "利润", "销售" }, definitions.GetByGroup(month.Id).OrderBy(d => d.SortIndex).Select(d => d.Name));
            manager.MoveUp(sales, profit);
            Assert.Equal(1, definitions.Get(sales.Id).SortIndex);

            var oldPath = sales.TemplatePath;
            // Renaming a report moves its layout to a new path and deletes the old file.
            manager.Update(sales.Id, Input("销量"));
            Assert.Equal(Path.Combine("财务报表", "月报", "销量.mrt"), definitions.Get(sales.Id).TemplatePath);
            Assert.Equal("销量", definitions.Get(sales.Id).Name);
            Assert.False(File.Exists(files.GetFullPath(oldPath)));

            // Recovery is refused while OriginalTempletPath is empty. Once it is set, Recovery
            // copies that file's content over the report's layout.
            Assert.Equal("该报表不提供恢复功能", Message(() => manager.Recovery(sales)));
            sales.OriginalTempletPath = profit.TemplatePath;
            manager.Recovery(sales);
            Assert.Equal(files.ReadContent(profit.TemplatePath), files.ReadContent(sales.TemplatePath));
        }

        [Fact]
        public void ReportNamesCopiesShortcutsAndImportsFollowTheRules()
        {
            var manager = Get<IReportTemplateManager>();
            var definitions = Get<IReportDefinitionService>();
            var files = Get<IReportTemplateFileService>();
            var month = NewWork();
            var sales = manager.Add(month.Id, Input("销售"));

            Assert.Equal("分组下的报表不能重名！", Message(() => manager.Add(month.Id, Input("销售"))));
            // An input model with no name is rejected.
            Assert.Equal("名称不能为空！", Message(() => definitions.Update(sales.Id, sales.TemplatePath, new ReportDefinitionInputModel())));
            var bad = Path.Combine(AppEnvironment.WorkPath, "bad.mrt");
            File.WriteAllText(bad, "<html/>");
            // A file that does not parse as a layout is refused on import.
            Assert.Equal("导入的文件格式不正确！", Message(() => manager.Add(month.Id, Input("坏", bad))));

            var copy = manager.Copy(month.Id, CopyOf(sales), false);
            var copy2 = manager.Copy(month.Id, CopyOf(sales), false);
            // Copies get " - 副本" added to the name, and a name clash adds "(2)". Each copy gets
            // its own layout file.
            Assert.Equal(new[] { "销售 - 副本", "销售 - 副本(2)" }, new[] { copy.Name, copy2.Name });
            Assert.Equal("销售 - 副本", manager.Get(copy.Id).ReportName);
            Assert.True(File.Exists(files.GetFullPath(copy2.TemplatePath)));

            var shortcut = manager.Copy(month.Id, CopyOf(sales), true);
            Assert.Equal(sales.TemplatePath, shortcut.TemplatePath);
            Assert.Equal("该报表快捷方式已存在！", Message(() => manager.Copy(month.Id, CopyOf(sales), true)));
            manager.Update(shortcut.Id, Input("销售快捷"));
            // Renaming the shortcut leaves the original's report name unchanged.
            Assert.Equal("销售", manager.Get(sales.Id).ReportName);
            // Deleting the shortcut keeps the shared file, while deleting the original removes it.
            manager.Delete(shortcut);
            Assert.True(File.Exists(files.GetFullPath(sales.TemplatePath)));
            manager.Delete(sales);
            Assert.False(File.Exists(files.GetFullPath(sales.TemplatePath)));
            Assert.Equal(new[] { copy.Id, copy2.Id }, definitions.GetByGroup(month.Id).Select(d => d.Id));
        }

        [Fact]
        public async System.Threading.Tasks.Task LayoutFilesAreSavedReadRenamedAndDeleted()
        {
            var files = Get<IReportTemplateFileService>();
            var month = NewWork();

            var first = files.SaveContent(month.Id, "销售", "一", false);
            // Without overwrite, a clash with 销售.mrt gets a numeric suffix, so the second file is
            // 销售1.mrt. With overwrite, the first path is reused.
            var second = files.SaveContent(month.Id, "销售", "二", false);
            Assert.Equal(Path.Combine("财务报表", "月报", "销售.mrt"), first);
            Assert.Equal(Path.Combine("财务报表", "月报", "销售1.mrt"), second);
            Assert.Equal(first, files.SaveContent(month.Id, "销售", "三", true));
            Assert.Equal("三", files.ReadContent(first));
            Assert.Equal("二", files.ReadContentSync(second));
            Assert.Equal("二", await files.ReadContentAsync(second));

            // The later read uses the new bare file name as the relative path.
            files.Rename(second, "销售2.mrt");
            Assert.Equal("二", files.ReadContent("销售2.mrt"));
            files.Delete(first);
            var missing = Path.Combine(files.RootDirectory, first);
            // The missing-file message contains the full path under RootDirectory.
            Assert.Equal("报表模板文件不存在：" + missing + "！", Message(() => files.ReadContent(first)));
        }
    }
}
