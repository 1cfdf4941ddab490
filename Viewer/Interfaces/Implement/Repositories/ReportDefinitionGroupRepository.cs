/*
 * Binds the generic file repository to report definition groups stored in
 * ReportDefinitionGroups.conf, with Update_ReportDefinitionGroups.conf as the update file. It also
 * adds a category filter.
 */
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Viewer.Interfaces.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace ZalviMex.Viewer.Interfaces.Implement.Repositories
{
    public class ReportDefinitionGroupRepository : FileRepository<ReportDefinitionGroup>, IReportDefinitionGroupRepository
    {
        protected override string FileName
        {
            get
            {
                return "ReportDefinitionGroups.conf";
            }
        }
        protected override string UpdateFileName
        {
            get
            {
                return "Update_ReportDefinitionGroups.conf";
            }
        }

        public IEnumerable<ReportDefinitionGroup> GetByCategory(string category)
        {
            // Groups with a null, empty or whitespace Category match every category. Otherwise the
            // comparison is exact, so "Sales" does not match "sales".
            return Items.Where(x => string.IsNullOrWhiteSpace(x.Category) || x.Category == category).AsEnumerable();
        }

        protected override void SetValues(ReportDefinitionGroup originalObj, ReportDefinitionGroup targetObj)
        {
            // Update copies only the display name, parent and sort order from the incoming group;
            // the stored group's Id and Category stay as they were.
            targetObj.DisplayName = originalObj.DisplayName;
            targetObj.ParentId = originalObj.ParentId;
            targetObj.SortCode = originalObj.SortCode;
        }
    }
}
