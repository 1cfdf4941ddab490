/*
 * Binds the generic file repository to report definitions in ReportDefinitions.conf, with
 * Update_ReportDefinitions.conf as the update file. It adds lookup by group and the field copy
 * that Update uses.
 */
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Viewer.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviMex.Viewer.Interfaces.Implement.Repositories
{
    public class ReportDefinitionRepository : FileRepository<ReportDefinition>, IReportDefinitionRepository
    {
        protected override string FileName
        {
            get
            {
                return "ReportDefinitions.conf";
            }
        }
        protected override string UpdateFileName
        {
            get
            {
                return "Update_ReportDefinitions.conf";
            }
        }

        public IEnumerable<ReportDefinition> GetByGroup(Guid groupId)
        {
            // Deferred query over the cached list. It is evaluated when the caller enumerates it,
            // not when this method returns.
            return (Items.Where(x => x.GroupId == groupId)
                ) ?? new ReportDefinition[0];
        }

        protected override void SetValues(ReportDefinition originalObj, ReportDefinition targetObj)
        {
            targetObj.GroupId = originalObj.GroupId;
            targetObj.Name = originalObj.Name;
            targetObj.ReportType = originalObj.ReportType;
            // A new set is built so the stored definition does not share the caller's collection.
            // A null VisibleToReportTypes on the incoming object makes this constructor throw.
            targetObj.VisibleToReportTypes = new HashSet<int>(originalObj.VisibleToReportTypes);

            targetObj.DataFilterType = originalObj.DataFilterType;
            targetObj.SortIndex = originalObj.SortIndex;
            targetObj.IsShortcut = originalObj.IsShortcut;
            targetObj.UseCustomFooterBand = originalObj.UseCustomFooterBand;
            targetObj.UseCustomTitleBand = originalObj.UseCustomTitleBand;
        }
    }
}
