/*
 * Returns every report type from the injected repository, passing its result straight through.
 * Repository must be set before GetAll is called.
 */
using System.Collections.Generic;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Designer.Interfaces.Repositories;
using ZalviMex.Viewer.Interfaces.Repositories;
using ZalviMex.Viewer.Interfaces.Services;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    /// <summary>
    /// 报表类型服务
    /// </summary>
    public class ReportTypeService:IReportTypeService
    {
        /// <summary>
        /// 报表类型仓储
        /// </summary>
        public IReportTypeRepository Repository { get; set; }

        public IEnumerable<ReportType> GetAll()
        {
            return Repository.GetAll();
        }
    }
}
