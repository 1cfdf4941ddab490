/*
 * Contract with one method that returns all report types.
 */
using System.Collections.Generic;
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 报表类型服务
    /// </summary>
    public interface IReportTypeService
    {
        IEnumerable<ReportType> GetAll();
    }
}
