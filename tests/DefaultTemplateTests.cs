/*
 * Checks the default template service. It builds a default design template from the imported data
 * schema and saves it as ReportTemplates/DefaultTemplate.mrt in the work folder. Edits are stored
 * without their data sources, and the template's styles are copied onto reports that opt in.
 * DefaultTemplateService keeps the template, a handled template and component styles in private
 * static fields, so Forget clears them by reflection whenever a test needs a fresh read. The
 * handler test checks that each TemplateHandleStep applies only its own part and that Unhandle
 * removes the data sources again.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Xunit;
using ZalviMex.Mars.Models;
using ZalviMex.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.StiReportExtensions.Winform;
using ZalviMex.StiReportExtensions.Winform.Components;
using ZalviMex.Viewer.Interfaces.Implement.Services;
using ZalviMex.Viewer.Interfaces.Services;
using AppContext = ZalviMex.Infrastructure.AppContext;

namespace ZalviMex.Tests
{
    [Collection("WorkPath")]
    public class DefaultTemplateTests
    {
        /// <summary>
        /// Each use resolves the service from the context's current instance.
        /// </summary>
        static IDefaultTemplateService Defaults => AppContext.CURRENT.Get<IDefaultTemplateService>();

        /// <summary>
        /// A fresh work folder, with the data schema imported when asked; DefaultTemplateService's static
        /// template and styles are dropped so nothing from an earlier folder is used.
        /// </summary>
        static void NewWorkFolder(bool schema)
        {
            AppEnvironment.WorkPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            MarsAppEnvironment.Role = Role.财务;
            Forget("_template", "_templateHandled", "_componentStyles");
            if (schema)
            {
                Assert.Empty(AppContext.CURRENT.Get<IDataSchemaService>().Import(TestWorkbook.CustomerOrder(AppEnvironment.WorkPath)));
            }
        }

        static FutureTableTitleBand Band(bool apply)
        {
            // ComponentStyle "S" lets the tests see whether applying the default style replaced
            // the band's own style.
            return new FutureTableTitleBand { ApplyDefaultTemplateStyle = apply, ComponentStyle = "S" };
        }

        [Fact]
        public void DefaultTemplateRoundTripStylesAReport()
        {
            NewWorkFolder(false);
            // Without an imported schema, Get throws a ZalviMexException whose message contains
            // 请先通过.
            Assert.Contains("请先通过", Assert.Throws<ZalviMexException>(() => Defaults.Get()).Message);

            NewWorkFolder(true);
            var t = (ZalviMexDesignTemplate)Defaults.Get();
            Assert.True(t.IsDefaultTemplate);
            Assert.Equal("ReportDefaultTemplate", t.ReportName);
            Assert.Contains(t.Dictionary.DataSources, d => d.Name == "Customer");
            // Each Get returns a new object, so editing t does not change what the next Get
            // returns.
            Assert.NotSame(t, Defaults.Get());
            var path = Path.Combine(AppEnvironment.WorkPath, "ReportTemplates", "DefaultTemplate.mrt");
            Assert.True(File.Exists(path));

            t.Pages[0].Orientation = StiPageOrientation.Landscape;
            t.Pages[0].Components.Add(new FutureTableTitleBand { BackColor = Color.Red });
            t.Pages[0].Components.Add(new StiText { Font = new Font(FontFamily.GenericSerif, 14) });
            t.Pages[0].Components.Add(new StiText());
            // Set writes the edited layout to the file, and the reload shows the data sources are
            // removed before saving.
            Defaults.Set(t);
            var saved = new ZalviMexDesignTemplate();
            saved.Load(path);
            Assert.Empty(saved.Dictionary.DataSources);

            // Styles are applied only when both the report and the band have
            // ApplyDefaultTemplateStyle set. The landscape orientation reaches every page
            // regardless, here two pages.
            var report = new ZalviMexDesignTemplate { ApplyDefaultTemplateStyle = true };
            report.Pages.Add(new StiPage());
            var styled = Band(true);
            var kept = Band(false);
            report.Pages[0].Components.Add(styled);
            report.Pages[1].Components.Add(kept);
            Defaults.LoadTemplateStyle(report);
            Assert.Equal(Color.Red, styled.BackColor);
            // The opted-in band takes the red back colour and has its ComponentStyle cleared. The
            // opted-out band keeps both its "S" style and its own colour.
            Assert.Equal(string.Empty, styled.ComponentStyle);
            Assert.Equal("S", kept.ComponentStyle);
            Assert.NotEqual(Color.Red, kept.BackColor);
            Assert.All(report.Pages, p => Assert.Equal(StiPageOrientation.Landscape, p.Orientation));

            // A later start loads the saved file: the styles come from it.
            Forget("_template", "_templateHandled");
            // _componentStyles is left as it is, and this Get reloads the saved file and puts the
            // Customer data source back.
            var loaded = (ZalviMexDesignTemplate)Defaults.Get();
            Assert.Contains(loaded.Dictionary.DataSources, d => d.Name == "Customer");
            var styles = StyleResolver.Resolve(loaded);
            // StyleResolver makes one style per distinct generated name, so components that share
            // a name share a style.
            Assert.Equal(loaded.GetComponents().Select(StyleResolver.GenerateComponentStyleName).Distinct().Count(), styles.Count);
            Assert.Equal(Color.Red, styles[StyleResolver.GenerateComponentStyleName(styled)].InnerStyle.BackColor);
            var text = new StiText();
            // A new StiText maps to a style name already in the set, and that style carries the
            // 14-point font.
            styles[StyleResolver.GenerateComponentStyleName(text)].InnerStyle.SetStyleToComponent(text);
            Assert.Equal(14, text.Font.Size);
        }

        [Fact]
        public async Task AGetWhileTheTemplateIsHandledWaitsForTheHandledTemplate()
        {
            NewWorkFolder(true);
            Defaults.Get();
            // The first Get created the template file. Clearing the cache makes the new service
            // below read it again and run its handler.
            Forget("_template", "_templateHandled");
            var handler = new SlowHandler();
            // This separate instance shares the static fields, which is why they are cleared again
            // at the end so no other test gets the "已处理" template.
            var service = new DefaultTemplateService { TemplateHandler = handler };
            handler.Other = () => service.Get();
            // Both the outer Get and the Get started inside Handle return ReportAlias "已处理". The
            // inner call therefore got the handled template, not the raw one.
            Assert.Equal("已处理", ((ZalviMexDesignTemplate)service.Get()).ReportAlias);
            Assert.Equal("已处理", ((ZalviMexDesignTemplate)await handler.Read).ReportAlias);
            Forget("_template", "_templateHandled");
        }

        /// <summary>
        /// Starts another Get while it is still handling the template.
        /// </summary>
        class SlowHandler : ITemplateHandler
        {
            public System.Func<IReportDesignTemplate> Other;
            public Task<IReportDesignTemplate> Read;

            public void Handle(IReportDesignTemplate template, TemplateHandleStep steps)
            {
                // The other Get starts on a pool thread while this Handle is still running. The
                // wait is capped at 500 ms so Handle can go on to set the alias even if the inner
                // Get is still waiting.
                Read = Task.Run(Other);
                Read.Wait(500);
                ((ZalviMexDesignTemplate)template).ReportAlias = "已处理";
            }

            public void Unhandle(IReportDesignTemplate template)
            {
            }
        }

        static void Forget(params string[] fields)
        {
            foreach (var name in fields)
            {
                // Each named private static field is set to null. GetField returns null for a name
                // that does not exist, so a wrong name fails here with a NullReferenceException.
                typeof(DefaultTemplateService).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        [Fact]
        public void HandlerRunsOnlyTheGivenSteps()
        {
            NewWorkFolder(true);
            // Generated sample data makes the LoadData step visible through the Customer rows.
            AppContext.CURRENT.Get<IDataSchemaService>().GenerateData("Mars", "Customer");
            var handler = AppContext.CURRENT.Get<ITemplateHandler>();

            // No default layout yet: no styles, nothing changes.
            Assert.Empty(StyleResolver.Resolve(null));
            var report = new ZalviMexDesignTemplate();
            report.Pages[0].Components.Add(Band(true));
            handler.Handle(report, TemplateHandleStep.LoadDefaultTempalte);
            Assert.Equal("S", report.Pages[0].Components[0].ComponentStyle);

            var layout = new ZalviMexDesignTemplate();
            layout.Pages[0].Components.Add(new FutureTableTitleBand { BackColor = Color.Blue });
            // A blue FutureTableTitleBand in the default layout makes the LoadDefaultTempalte step
            // visible.
            Defaults.Set(layout);
            // Each step runs alone on a fresh template, and the three asserts check that only that
            // step's effect appears.
            foreach (var step in new[] { TemplateHandleStep.LoadDataSchema, TemplateHandleStep.LoadDefaultTempalte, TemplateHandleStep.LoadData })
            {
                var t = new ZalviMexDesignTemplate();
                t.Pages[0].Components.Add(Band(true));
                handler.Handle(t, step);
                Assert.Equal(step == TemplateHandleStep.LoadDataSchema, t.Dictionary.DataSources.Count > 0);
                Assert.Equal(step == TemplateHandleStep.LoadDefaultTempalte, t.Pages[0].Components[0].BackColor == Color.Blue);
                Assert.Equal(step == TemplateHandleStep.LoadData, t.DataStore.Any(d => d.Tables["Customer"].Rows.Count == 1));
                handler.Unhandle(t);
                // Unhandle clears the data sources whichever step ran.
                Assert.Empty(t.Dictionary.DataSources);
            }
        }
    }
}
