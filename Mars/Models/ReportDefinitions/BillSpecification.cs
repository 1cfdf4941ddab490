/*
 * Plain data pair holding a bill specification's code and name.
 */
namespace ZalviMex.Mars.Models.ReportDefinitions
{
    public class BillSpecification
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
