/*
 * Report template for viewing that extends FutureBaseStiReport and carries the ReportDefinition it
 * was built for, exposing it through IReportViewTemplate. The data-handle script is read from the
 * base report, and HandledContent is kept in an automatic property only reachable through the
 * interface.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalviMex.Models.Reports;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.StiReportExtensions.Winform;

namespace ZalviMex.Viewer.Interfaces.Implement
{
    public class ZalviMexViewTemplate : FutureBaseStiReport, IReportViewTemplate
    {
        private ReportDefinition _reportDefinition;
        /// <summary>
        /// Rejects a null definition, and the field is assigned nowhere else, so the
        /// ReportDefinition getter never returns null.
        /// </summary>
        public ZalviMexViewTemplate(ReportDefinition reportDefinition)
        {
            if (reportDefinition == null)
            {
                throw new ArgumentNullException("reportDefinition");
            }

            _reportDefinition = reportDefinition;
        }

        #region 针对打印模板而言的所有属性设置

        public string OriginalContent
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        string IReportViewTemplate.DataHandleScript
        {
            // Reads the script stored on the base report.
            get { return base.DataHandleScript; }
            set { throw new NotImplementedException(); }
        }
        DataSet IReportViewTemplate.DataSchema
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        IEnumerable<string> IReportViewTemplate.DataSourceTableNames
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Auto-property stored per instance; as an explicit interface member, it can be used only
        /// through an IReportViewTemplate reference.
        /// </summary>
        string IReportViewTemplate.HandledContent { get; set; }
        ReportDefinition IReportViewTemplate.ReportDefinition
        {
            get
            {
                // Returns the same object that was passed to the constructor.
                return _reportDefinition;
            }
        }

        event Action<IReportViewTemplate> IReportViewTemplate.Changed
        {
            add
            {
                throw new NotImplementedException();
            }

            remove
            {
                throw new NotImplementedException();
            }
        }
        #endregion
    }
}
