/*
 * Declares one read-only query that returns report types as an enumerable sequence.
 */
using ZalviMex.Models.ReportDefinitions;
using System.Collections.Generic;

namespace ZalviMex.Designer.Interfaces.Repositories
{
    public  interface IReportTypeRepository
    {
        System.Collections.Generic.IEnumerable<ReportType> GetAll();
    }
}
