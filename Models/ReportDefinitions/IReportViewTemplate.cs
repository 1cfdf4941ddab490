/*
 * Contract for a preview template that carries raw content, a data handling script, a schema,
 * source table names and processed content, tied to one read-only report definition, and that
 * raises Changed with itself.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ZalviMex.Models.ReportDefinitions
{
    /// <summary>
    /// 预览用的报表模板
    /// </summary>
    public interface IReportViewTemplate
    {
        string OriginalContent { get; set; }
        string DataHandleScript { get; set; }
        DataSet DataSchema { get; set; }
        IEnumerable<string> DataSourceTableNames { get; set; }
        string HandledContent { get; set; }
        ReportDefinition ReportDefinition { get; }
        event Action<IReportViewTemplate> Changed;
    }
}
