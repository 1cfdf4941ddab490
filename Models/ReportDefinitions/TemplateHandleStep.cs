/*
 * Bit flags for template handling steps that combine with OR.
 */
using System;

namespace ZalviMex.Models.ReportDefinitions
{
    /// <summary>
    /// 报表模板的处理步骤
    /// </summary>
    [Flags]
    public enum TemplateHandleStep
    {
        LoadDataSchema = 1,
        LoadDefaultTempalte = 2,
        LoadData = 4,
        /// <summary>
        /// AfterLoad equals 3: the schema and the default template, without LoadData.
        /// </summary>
        AfterLoad = LoadDataSchema | LoadDefaultTempalte
    }
}
