/*
 * Service contract for report definition groups: reads by id, all groups or category, creation
 * under an optional parent from an input model, and deleting, updating and bulk saving groups.
 */
using System;
using System.Collections.Generic;
using ZalviMex.Designer.Interfaces.InputModels;
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 报表定义分组服务
    /// </summary>
    public interface IReportDefinitionGroupService
    {
        ReportDefinitionGroup Get(Guid id);
        IEnumerable<ReportDefinitionGroup> GetAll();
        IEnumerable<ReportDefinitionGroup> GetByCategory(string category);
        /// <summary>
        /// The example passes a null parentId to create a top-level group.
        /// </summary>
        ReportDefinitionGroup Add(Guid? parentId, ReportDefinitionGroupInputModel inputModel);
        void Delete(ReportDefinitionGroup group);
        void Update(ReportDefinitionGroup definition);
        IEnumerable<ReportDefinitionGroup> GetAllFromUpdate();
        void SaveItems(List<ReportDefinitionGroup> groups);
    }
}
