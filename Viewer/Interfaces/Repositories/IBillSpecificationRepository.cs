/*
 * Repository contract that returns one bill specification by string code, or all of them.
 */
using System.Collections.Generic;
using ZalviMex.Mars.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Repositories
{
    /// <summary>
    /// 清单规范仓储
    /// </summary>
    public interface IBillSpecificationRepository
    {
        BillSpecification Get(string code);
        IEnumerable<BillSpecification> GetAll();
    }
}
