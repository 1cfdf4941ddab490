/*
 * Contract that reads and replaces the user's custom report directories, plus a Fix call that
 * takes a set of report definition ids.
 */
using System;
using System.Collections.Generic;
using ZalviMex.Models.Reports;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 用户自定义报表目录服务
    /// </summary>
    public interface IUserCustomReportDirectoryService
    {
        IList<UserCustomReportDirectory> Get();
        void Set(IEnumerable<UserCustomReportDirectory> value);
        void Fix(HashSet<Guid> reportDefs);
    }
}
