/*
 * Same persistence shape as the group repository, but for report definitions, with lookup by group
 * id in place of category.
 */
using System;
using System.Collections.Generic;
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Repositories
{
    /// <summary>
    /// 报表定义仓储
    /// </summary>
    public interface IReportDefinitionRepository
    {
        ReportDefinition Get(Guid id);
        IEnumerable<ReportDefinition> GetAll();
        IEnumerable<ReportDefinition> GetAllFromUpdate();
        IEnumerable<ReportDefinition> GetByGroup(Guid groupId);
        /// <summary>
        /// Add, Delete and Update return int results.
        /// </summary>
        int Add(ReportDefinition obj);
        int Delete(Guid id);
        int Update(ReportDefinition obj);
        void BatchHandle(Action<ReportDefinition> action);
        void SaveItems(List<ReportDefinition> objs);
    }
}
