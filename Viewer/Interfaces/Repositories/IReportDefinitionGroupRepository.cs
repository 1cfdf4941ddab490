/*
 * Persistence contract for report definition groups. It offers lookup by id, all groups, by
 * category and a separate GetAllFromUpdate read, plus Add, Delete and Update that return int, a
 * callback taking groups and bulk saving.
 */
using System;
using System.Collections.Generic;
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Repositories
{
    /// <summary>
    /// 报表定义分组仓储
    /// </summary>
    public interface IReportDefinitionGroupRepository
    {
        ReportDefinitionGroup Get(Guid id);
        IEnumerable<ReportDefinitionGroup> GetAll();
        IEnumerable<ReportDefinitionGroup> GetAllFromUpdate();
        IEnumerable<ReportDefinitionGroup> GetByCategory(string category);
        int Add(ReportDefinitionGroup obj);
        int Delete(Guid id);
        int Update(ReportDefinitionGroup obj);
        void BatchHandle(Action<ReportDefinitionGroup> action);
        void SaveItems(List<ReportDefinitionGroup> objs);
    }
}
