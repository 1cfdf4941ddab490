/*
 * Collects reusable header content from report templates. GetAll reads every report definition of
 * the title type, loads its template file from the ReportTemplates folder under the work path, and
 * maps the definition id to the report alias and the text components of the first page header
 * band. Get loads a single template through the template manager by id and returns the components
 * of its first table-title band. Both services are looked up from AppContext.CURRENT each time the
 * property is read, and each loaded report is disposed before the method returns.
 */
using System.Collections.Generic;
using System.Linq;
using ZalviMex.Infrastructure;
using ZalviMex.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.StiReportExtensions.Winform;
using ZalviMex.StiReportExtensions.Winform.Components;
using ZalviMex.Viewer.Interfaces.Services;
using Stimulsoft.Report.Components;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    public class ReportTitleBandService : IReportTitleBandService
    {
        private IReportDefinitionService ReportDefinitionService
        {
            get { return AppContext.CURRENT.Get<IReportDefinitionService>(); }
        }

        private IReportTemplateManager ReportTemplateManager
        {
            get { return AppContext.CURRENT.Get<IReportTemplateManager>(); }
        }

        public List<StiComponent> Get(string TempletID)
        {
            // A null or empty id yields null. A non-empty string that is not a GUID makes the Guid
            // constructor throw.
            if (string.IsNullOrEmpty(TempletID))
                return null;

            var stiReport = this.ReportTemplateManager.Get(new System.Guid(TempletID));
            // Null here means no definition matched the id.
            if (stiReport == null)
                return null;


            var components = new List<StiComponent>();
            var tableTitleBands = stiReport.GetComponents().OfType<FutureTableTitleBand>();
            foreach (var tb in tableTitleBands)
            {
                components.AddRange(tb.Components.ToList());
                // Only the first table-title band is taken. A template without one yields an empty
                // list.
                break;
            }
            stiReport.Dispose();
            return components;

        }

        public Dictionary<string, KeyValuePair<string, List<StiText>>> GetAll()
        {
            var textsDict = new Dictionary<string, KeyValuePair<string, List<StiText>>>();
            // Only definitions whose TempletType is ReportTitle are read.
            var rds = this.ReportDefinitionService.GetAll().Where(a => a.TempletType == TempletType.ReportTitle);
            foreach (var rd in rds)
            {
                string fileName = System.IO.Path.Combine(AppEnvironment.WorkPath, "ReportTemplates", rd.TemplatePath);
                var stiReport = new FutureStiReport();
                try
                {
                    // A load failure leaves the method, and the finally block still disposes the
                    // report.
                    stiReport.Load(fileName);
                    var texts = new List<StiText>();
                    var ptBands = stiReport.GetComponents().OfType<StiPageHeaderBand>();
                    foreach (var hb in ptBands)
                    {
                        texts.AddRange(hb.GetComponents().OfType<StiText>());
                        // Dictionary.Add throws if two definitions give the same Id string. A
                        // template without a page header band adds no entry.
                        textsDict.Add(rd.Id.ToString(), new KeyValuePair<string, List<StiText>>(
                                                            stiReport.ReportAlias, texts));
                        // Later page header bands are ignored.
                        break;
                    }
                }
                finally
                {
                    stiReport.Dispose();
                }
            }
            return textsDict;
        }

    }
}
