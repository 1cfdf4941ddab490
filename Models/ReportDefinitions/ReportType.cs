namespace ZalviMex.Models.ReportDefinitions
{
    /// <summary>
    /// 报表类型，Id 即 ReportDefinition.ReportType 的值
    /// </summary>
    public class ReportType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
