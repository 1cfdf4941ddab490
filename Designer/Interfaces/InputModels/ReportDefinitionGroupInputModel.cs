/*
 * Two plain string properties, the category and the group name, with no validation, used to group
 * report definitions.
 */
namespace ZalviMex.Designer.Interfaces.InputModels
{
    public class ReportDefinitionGroupInputModel
    {
        /// <summary>
        /// 大类，用于区分仓库报表，采购系统报表，如果报表独立则为商户编号
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// 大类分组名称
        /// </summary>
        public string Name { get; set; }
    }
}
