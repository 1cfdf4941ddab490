/*
 * Service contract for report definitions: reads, creation in a group from an input model and
 * template path, copying into a group (optionally as a shortcut), updates by id or by whole
 * object, deletion, batch callbacks and bulk saving.
 */
using System;
using System.Collections.Generic;
using ZalviMex.Designer.Interfaces.InputModels;
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 报表定义服务
    /// </summary>
    public interface IReportDefinitionService
    {
        ReportDefinition Get(Guid id);
        IEnumerable<ReportDefinition> GetAll();
        IEnumerable<ReportDefinition> GetByGroup(Guid groupId);
        /// <summary>
        /// Takes the group object, while Copy takes only the group's Guid.
        /// </summary>
        ReportDefinition Add(ReportDefinitionGroup group, string templatePath, ReportDefinitionInputModel inputModel);
        ReportDefinition Copy(Guid groupId, string templatePath, ReportDefinition rd, bool isShortCut);
        void Update(Guid id, string templatePath, ReportDefinitionInputModel inputModel);
        void Update(ReportDefinition rd);
        void Delete(Guid id);
        void BatchHandle(Action<ReportDefinition> action);
        IEnumerable<ReportDefinition> GetAllFromUpdate();
        void SaveItems(List<ReportDefinition> definitions);
    }
}
