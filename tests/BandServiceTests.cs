/*
 * Checks the title and footer band services and the view template. SavedReport builds a report in
 * a fresh work folder: it adds a group and a template, loads the template's layout, appends the
 * given bands to the first page and saves it back. The band services then read those saved
 * layouts. The theory runs once for title bands and once for footer bands, swapping which band
 * types should be found and which are decoys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Stimulsoft.Report.Components;
using Xunit;
using ZalviMex.Designer.Interfaces.InputModels;
using ZalviMex.Mars.Models;
using ZalviMex.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.StiReportExtensions.Winform;
using ZalviMex.StiReportExtensions.Winform.Components;
using ZalviMex.Viewer.Interfaces.Implement;
using ZalviMex.Viewer.Interfaces.Services;
using AppContext = ZalviMex.Infrastructure.AppContext;

namespace ZalviMex.Tests
{
    [Collection("WorkPath")]
    public class BandServiceTests
    {
        /// <summary>
        /// A report in a new root group of the given name, its first page holding the given bands.
        /// </summary>
        static ReportDefinition SavedReport(string groupName, params StiComponent[] bands)
        {
            // Each call points the process-wide work path at a new random temp folder, so the band
            // services see only this one report.
            AppEnvironment.WorkPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            MarsAppEnvironment.Role = Role.财务;
            var group = AppContext.CURRENT.Get<IReportDefinitionGroupService>().Add(null, new ReportDefinitionGroupInputModel { Name = groupName });
            // The report is added under the new group with the name "甲". That name is used again
            // to save the content and is expected as the report name in GetAll.
            var rd = AppContext.CURRENT.Get<IReportTemplateManager>().Add(group.Id, new ReportTemplateInputModel { Definition = new ReportDefinitionInputModel { Name = "甲" } });
            var files = AppContext.CURRENT.Get<IReportTemplateFileService>();
            var layout = new ZalviMexDesignTemplate();
            // The layout written by Add is read back first, so the bands are appended to it rather
            // than to an empty layout.
            layout.LoadFromString(files.ReadContent(rd.TemplatePath));
            foreach (var band in bands)
            {
                layout.Pages[0].Components.Add(band);
            }
            // Saving under the same group id and report name is what puts the bands where the band
            // services look for them.
            files.SaveContent(group.Id, "甲", layout.SaveToString(), true);
            return rd;
        }

        static StiBand WithTexts(StiBand band, params string[] texts)
        {
            foreach (var text in texts)
            {
                band.Components.Add(new StiText { Text = text });
            }
            return band;
        }

        [Theory]
        [InlineData("表眉")]
        [InlineData("表脚")]
        public void TitleAndFooterBandsAreLookedUp(string groupName)
        {
            // For "表眉" the page header and FutureTableTitleBand are what the title service should
            // find, and FutureTableBottomBand is a decoy. For "表脚" the roles are swapped.
            var title = groupName == "表眉";
            var rd = SavedReport(groupName,
                WithTexts(title ? (StiBand)new StiPageHeaderBand() : new StiPageFooterBand(), "一", "二"),
                WithTexts(title ? (StiBand)new FutureTableTitleBand() : new FutureTableBottomBand(), "三"),
                WithTexts(title ? (StiBand)new FutureTableBottomBand() : new FutureTableTitleBand(), "四"));
            // Both services expose GetAll and Get with the same signatures, so delegates let one
            // body test either. They start bound to the footer service and are rebound for the
            // title case.
            Func<Dictionary<string, KeyValuePair<string, List<StiText>>>> getAll = AppContext.CURRENT.Get<IReportFooterBandService>().GetAll;
            Func<string, List<StiComponent>> get = AppContext.CURRENT.Get<IReportFooterBandService>().Get;
            if (title)
            {
                getAll = AppContext.CURRENT.Get<IReportTitleBandService>().GetAll;
                get = AppContext.CURRENT.Get<IReportTitleBandService>().Get;
            }

            // GetAll is keyed by the report id as a string. Its value pairs the report name with
            // the texts of the page header or footer band. Only one report exists in the fresh
            // folder.
            var entry = Assert.Single(getAll());
            Assert.Equal(rd.Id.ToString(), entry.Key);
            Assert.Equal("甲", entry.Value.Key);
            Assert.Equal(new[] { "一", "二" }, entry.Value.Value.Select(t => t.Text));
            // Get returns the components of the matching table band only: "三", not the decoy
            // band's "四".
            Assert.Equal("三", ((StiText)Assert.Single(get(rd.Id.ToString()))).Text);
            // Both an empty id and an unknown id give null, not an empty list.
            Assert.Null(get(string.Empty));
            Assert.Null(get(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void ViewTemplateKeepsDefinitionContentAndScript()
        {
            // Constructing without a definition throws ArgumentNullException naming the
            // "reportDefinition" parameter.
            Assert.Equal("reportDefinition", Assert.Throws<ArgumentNullException>(() => new ZalviMexViewTemplate(null)).ParamName);
            var rd = new ReportDefinition { Name = "甲" };
            IReportViewTemplate view = new ZalviMexViewTemplate(rd);
            ((ZalviMexViewTemplate)view).LoadFromString(new ZalviMexDesignTemplate { DataHandleScript = "return data;" }.SaveToString());
            view.HandledContent = "<x/>";
            Assert.Same(rd, view.ReportDefinition);
            Assert.Equal("<x/>", view.HandledContent);
            Assert.Equal("return data;", view.DataHandleScript);
        }
    }
}
