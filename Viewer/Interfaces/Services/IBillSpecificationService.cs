/*
 * Service contract that only reads all bill specifications.
 */
using System.Collections.Generic;
using ZalviMex.Mars.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 清单规范服务
    /// </summary>
    public interface IBillSpecificationService
    {
        IEnumerable<BillSpecification> GetAll();
    }
}
