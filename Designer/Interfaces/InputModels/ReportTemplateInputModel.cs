/*
 * Holds a report definition together with the ImportTemlatePath string; neither property is
 * checked here.
 */
namespace ZalviMex.Designer.Interfaces.InputModels
{
    /// <summary>
    /// 报表样式
    /// </summary>
    public class ReportTemplateInputModel
    {
        public ReportDefinitionInputModel Definition { get; set; }
        public string ImportTemlatePath { get; set; }
    }
}
