/*
 * A design-time report with default-template flags. ClearDictionary drops both the data dictionary
 * and the registered data, and SetDataSource registers a DataSet.
 */
using System.Data;
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.StiReportExtensions.Winform
{
    /// <summary>
    /// 设计用的报表模板
    /// </summary>
    public class ZalviMexDesignTemplate : FutureBaseStiReport, IReportDesignTemplate
    {
        /// <summary>
        /// 是否默认模板（用于设置各种控件的默认样式）
        /// </summary>
        public bool IsDefaultTemplate { get; set; }

        /// <summary>
        /// 是否应用默认模板的页面设置
        /// </summary>
        public bool ApplyDefaultTemplateStyle { get; set; }

        /// <summary>
        /// 清空数据字典和注册的数据
        /// </summary>
        public void ClearDictionary()
        {
            Dictionary.Clear();
            // If only the dictionary were cleared, previously registered data would stay in
            // DataStore.
            DataStore.Clear();
        }

        public void SetDataSource(DataSet dataSet)
        {
            RegData(dataSet);
        }
    }
}
