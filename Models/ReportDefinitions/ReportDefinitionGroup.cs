/*
 * A node in a tree of report groups: ParentId holds the parent group's Id, and a null ParentId
 * marks a top-level group, as the example's lookup relies on.
 */
using System;

namespace ZalviMex.Models.ReportDefinitions
{
    /// <summary>
    /// 报表定义分组
    /// </summary>
    public class ReportDefinitionGroup : Entity
    {
        public Guid? ParentId { get; set; }
        public string DisplayName { get; set; }
        /// <summary>大类，为空时属于所有大类</summary>
        public string Category { get; set; }
        /// <summary>排序码，每级三位，如 001001</summary>
        public string SortCode { get; set; }
        public Role Creator { get; set; }
        public TempletType TempletType { get; set; }
    }
}
