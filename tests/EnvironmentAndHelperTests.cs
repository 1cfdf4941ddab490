/*
 * Covers smaller pieces around the environment and helpers. These include report types and bill
 * specifications read from .conf files in the work folder, the report intersector, and user custom
 * folders. Also covered are the role and other Mars variables, FontSettings cloning and equality,
 * folder copy, in-use check and delete, number and file name formatting, the business logger and
 * template paths. Tests that need a work folder get a new temp folder from NewFolder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Common.Logging;
using Common.Logging.Simple;
using Xunit;
using ZalviMex.Infrastructure.FileResolve;
using ZalviMex.Infrastructure.Helpers;
using ZalviMex.Mars.Models;
using ZalviMex.Mars.Models.ReportDefinitions;
using ZalviMex.Mars.Models.Settings;
using ZalviMex.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Models.Reports;
using ZalviMex.Models.Settings;
using ZalviMex.Models.Settings.TableFooter;
using ZalviMex.Viewer.Interfaces.Repositories;
using ZalviMex.Viewer.Interfaces.Services;
using AppContext = ZalviMex.Infrastructure.AppContext;

namespace ZalviMex.Tests
{
    [Collection("WorkPath")]
    public class EnvironmentAndHelperTests
    {
        private static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        [Fact]
        public void TypesAndBillSpecificationsComeFromTheirFilesOrAMissingFileMessage()
        {
            // The repositories cache the first list they read, so the missing files come first.
            var work = AppEnvironment.WorkPath = NewFolder();
            // Both services are asked before their files exist, so each GetAll throws with its own
            // message.
            var types = AppContext.CURRENT.Get<IReportTypeService>();
            var bills = AppContext.CURRENT.Get<IBillSpecificationService>();
            Assert.Equal("不存在报表类型配置！", Assert.Throws<ZalviMexException>(() => types.GetAll()).Message);
            Assert.Equal("不存在清单规范配置！", Assert.Throws<ZalviMexException>(() => bills.GetAll()).Message);

            var resolver = new JsonFileResolver();
            // The files are saved through JsonFileResolver, the same format the services read
            // back.
            resolver.Save(Path.Combine(work, "ReportTypes.conf"), new List<ReportType> { new ReportType { Id = 3, Name = "资产负债表" } });
            resolver.Save(Path.Combine(work, "BillSpecifications.conf"), new List<BillSpecification>
            {
                new BillSpecification { Code = "A", Name = "一" }, new BillSpecification { Code = "A", Name = "二" }, new BillSpecification { Code = "B", Name = "三" }
            });
            Assert.Equal("资产负债表", Assert.Single(types.GetAll(), t => t.Id == 3).Name);
            // All three specifications come back in saved order, the duplicate code "A" included.
            Assert.Equal(new[] { "一", "二", "三" }, bills.GetAll().Select(b => b.Name));
            var repository = AppContext.CURRENT.Get<IBillSpecificationRepository>();
            // Get by code returns the first match, "一", and null for an unknown code.
            Assert.Equal("一", repository.Get("A").Name);
            Assert.Null(repository.Get("C"));
        }

        [Fact]
        public void IntersectorKeepsTheDefinitionsOfTheFilteredTypes()
        {
            var definitions = new[] { 1, 2, 3 }.Select(t => new ReportDefinition { ReportType = t }).ToList();
            var filters = new[] { 3, 1, 3 }.Select(t => new ReportFilterDefinition { ReportType = t });
            // Definitions are kept in their own order when their ReportType appears among the
            // filters. The duplicate filter 3 does not repeat definitions[2], and type 2, which
            // has no filter, is dropped.
            Assert.Equal(new[] { definitions[0], definitions[2] }, AppContext.CURRENT.Get<IReportIntersector>().Intersect(definitions, filters));
        }

        [Fact]
        public void CustomFoldersAreSavedAndFixDropsUnknownReports()
        {
            var work = AppEnvironment.WorkPath = NewFolder();
            var service = AppContext.CURRENT.Get<IUserCustomReportDirectoryService>();
            Assert.Empty(service.Get());
            Guid kept = Guid.NewGuid(), dropped = Guid.NewGuid();
            service.Set(new[] { new UserCustomReportDirectory { Name = "常用", ReportDefs = { dropped, kept } }, new UserCustomReportDirectory { Name = "空" } });
            // Fix keeps only ids found in the given set, so dropped is removed while both folders,
            // including the empty one, stay.
            service.Fix(new HashSet<Guid> { kept });

            // Set and Fix persist to UserData/CustomReportDir.json under the work folder.
            Assert.True(File.Exists(Path.Combine(work, "UserData", "CustomReportDir.json")));
            var read = service.Get();
            Assert.Equal(new[] { "常用", "空" }, read.Select(d => d.Name));
            Assert.Equal(new[] { kept }, read[0].ReportDefs);
        }

        [Fact]
        public void MarsVariablesReadBackUnderTheirOwnKeys()
        {
            // The provider path is saved first so the test can put it back, since these variables
            // are process-wide.
            var provider = MarsAppEnvironment.DataProviderPath;
            AppEnvironment.SetVariable("Role", null);
            // With Role cleared, reading it throws ArgumentException or a subclass, which
            // ThrowsAny accepts.
            Assert.ThrowsAny<ArgumentException>(() => MarsAppEnvironment.Role);

            MarsAppEnvironment.BillSpecification = "1";
            MarsAppEnvironment.DataProviderPath = "2";
            MarsAppEnvironment.ReportDirLocationFlag = "3";
            MarsAppEnvironment.ReportViewerMutex = "4";
            MarsAppEnvironment.MainFormMutex = "5";
            MarsAppEnvironment.Role = Role.财务;
            MarsAppEnvironment.Skin = Theme.RED;
            // The concatenation shows each setter writes its own key: if two shared a key, "12345"
            // would not come back.
            Assert.Equal("12345", MarsAppEnvironment.BillSpecification + MarsAppEnvironment.DataProviderPath + MarsAppEnvironment.ReportDirLocationFlag
                + MarsAppEnvironment.ReportViewerMutex + MarsAppEnvironment.MainFormMutex);
            // Role and Skin are stored as their enum names, under the keys "Role" and "Skins".
            Assert.Equal(new[] { "财务", "RED" }, new[] { AppEnvironment.GetVariable("Role"), AppEnvironment.GetVariable("Skins") });
            Assert.Equal(Role.财务, MarsAppEnvironment.Role);
            Assert.Equal(Theme.RED, MarsAppEnvironment.Skin);
            MarsAppEnvironment.DataProviderPath = provider;
        }

        [Fact]
        public void FontSettingsEqualTheirCloneUntilAFontChanges()
        {
            var fonts = new FontSettings();
            // The clone is made through the IReportSettings interface.
            var clone = (FontSettings)((IReportSettings)fonts).Clone();
            Assert.True(fonts.Equals(clone));
            Assert.False(fonts.Equals(new TableFooterReportSetting()));
            // The clone's fonts are new objects, so changing one later leaves the original
            // untouched.
            Assert.NotSame(fonts.TitleFont, clone.TitleFont);
            Assert.NotSame(fonts.TableTitleFont, clone.TableTitleFont);
            Assert.NotSame(fonts.TableBottomFont, clone.TableBottomFont);
            clone.TableBottomFont = new Font(clone.TableBottomFont, FontStyle.Bold);
            // Equals compares font values, so after the bold change the two are no longer equal.
            Assert.False(fonts.Equals(clone));
        }

        [Fact]
        public void FoldersAreCopiedSeenInUseAndDeleted()
        {
            var from = NewFolder();
            Directory.CreateDirectory(Path.Combine(from, "子", "孙"));
            File.WriteAllText(Path.Combine(from, "a.mrt"), "a");
            File.WriteAllText(Path.Combine(from, "子", "孙", "b.mrt"), "b");
            var to = Path.Combine(NewFolder(), "报表");
            // CopyDir copies the whole tree, nested folders included, into 报表 under a fresh
            // parent.
            PublicHelper.CopyDir(from, to);
            Assert.Equal("ab", File.ReadAllText(Path.Combine(to, "a.mrt")) + File.ReadAllText(Path.Combine(to, "子", "孙", "b.mrt")));

            Assert.False(to.IsDirUsing());
            // An open read handle on a nested file is enough for IsDirUsing to report the folder
            // as in use.
            using (File.OpenRead(Path.Combine(to, "子", "孙", "b.mrt")))
            {
                Assert.True(to.IsDirUsing());
            }
            // DelDirectory removes the folder together with its contents.
            to.DelDirectory();
            Assert.False(Directory.Exists(to));
        }

        [Fact]
        public void NumbersGetThreeDigitsAndFileNamesLoseForbiddenCharacters()
        {
            // Numbers below 1000 are zero-padded to three digits, and 1234 keeps all four digits
            // rather than being cut.
            Assert.Equal(new[] { "007", "042", "1234" }, new[] { 7, 42, 1234 }.Select(i => i.ToThreeDigit()));
            // Each of the nine characters \ / : * ? " < > | becomes "_", and the extension is
            // kept.
            Assert.Equal("报表_________.mrt", "报表\\/:*?\"<>|.mrt".ReplaceSpe());
        }

        [Fact]
        public void BusinessLogGoesToTheBusinessInfoLogger()
        {
            // LogManager.Adapter is global, so it is restored in finally even when the assert
            // fails.
            var adapter = LogManager.Adapter;
            var capturing = new CapturingLoggerFactoryAdapter();
            LogManager.Adapter = capturing;
            try
            {
                FutureLogger.BusinessLog("导出报表");
                // The entry must reach the logger named "BusinessInfo" at Info level with the
                // message unchanged.
                Assert.Contains(capturing.LoggerEvents, e => e.Source.Name == "BusinessInfo" && e.Level == LogLevel.Info && e.RenderedMessage == "导出报表");
            }
            finally
            {
                LogManager.Adapter = adapter;
            }
        }

        [Fact]
        public void TemplatePathIsUnderTheWorkFolderReportTemplates()
        {
            var work = AppEnvironment.WorkPath = NewFolder();
            // GetPath joins the work folder, "ReportTemplates" and the definition's relative
            // TemplatePath.
            Assert.Equal(Path.Combine(work, "ReportTemplates", "001", "a.mrt"), GetPathHelper.GetPath(new ReportDefinition { TemplatePath = Path.Combine("001", "a.mrt") }));
        }
    }
}
