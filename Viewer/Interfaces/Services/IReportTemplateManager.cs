/*
 * Contract for managing report templates together with their definitions: adding into a group,
 * copying, deleting, restoring, reordering against a neighbour, loading a StiReport by id, and
 * updating.
 */
using System;
using Stimulsoft.Report;
using ZalviMex.Designer.Interfaces.InputModels;
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 报表管理服务
    /// </summary>
    public interface IReportTemplateManager
    {
        ReportDefinition Add(Guid groupId, ReportTemplateInputModel inputModel);
        ReportDefinition Copy(Guid groupId, ReportDefinition definition, bool isShortCut);
        ReportDefinition Copy(ReportDefinition definition);
        void Delete(ReportDefinition rd);
        void Recovery(ReportDefinition rd);
        /// <summary>
        /// MoveUp and MoveDown take the neighbouring definition as well as the one being moved.
        /// </summary>
        void MoveUp(ReportDefinition selectedDefinition, ReportDefinition aboveDefinition);
        void MoveDown(ReportDefinition selectedDefinition, ReportDefinition belowDefinition);
        StiReport Get(Guid id);
        void Update(Guid id, ReportTemplateInputModel inputModel);
        void Update(ReportDefinition rd);
    }
}
