/*
 * Keeps the report definitions whose ReportType appears among the filters' types, using a HashSet
 * for each lookup; the returned sequence is evaluated lazily.
 */
using System.Collections.Generic;
using System.Linq;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Models.Reports;
using ZalviMex.Viewer.Interfaces.Services;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    public class ReportInstersector:IReportIntersector
    {
        public IEnumerable<ReportDefinition> Intersect(IEnumerable<ReportDefinition> reportDefinitions,
            IEnumerable<ReportFilterDefinition> reportFilters)
        {
            var types = new HashSet<int>(reportFilters.Select(x => x.ReportType));
            return reportDefinitions.Where(x => types.Contains(x.ReportType));
        }
    }
}
