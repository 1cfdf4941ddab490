/*
 * An entity with its own Guid that describes one report: its group, name and numeric type, the
 * report types it is visible to (an empty set by default, not null), where its template file and
 * restorable original live, its sort position, whether it is a shortcut, its custom band switches,
 * its creator role and its template kind.
 */
using System;
using System.Collections.Generic;

namespace ZalviMex.Models.ReportDefinitions
{
    /// <summary>
    /// 报表定义
    /// </summary>
    public class ReportDefinition : Entity
    {
        /// <summary>所属分组</summary>
        public Guid GroupId { get; set; }
        /// <summary>报表名称</summary>
        public string Name { get; set; }
        /// <summary>报表类型</summary>
        public int ReportType { get; set; }
        /// <summary>该报表可见的报表类型</summary>
        public HashSet<int> VisibleToReportTypes { get; set; } = new HashSet<int>();
        /// <summary>数据来源过滤器名称</summary>
        public string DataFilterType { get; set; }
        /// <summary>模板文件相对于 ReportTemplates 的路径</summary>
        public string TemplatePath { get; set; }
        /// <summary>可恢复的原始模板文件路径</summary>
        public string OriginalTempletPath { get; set; }
        public int SortIndex { get; set; }
        /// <summary>是否快捷方式（与源报表共用模板文件）</summary>
        public bool IsShortcut { get; set; }
        public bool UseCustomFooterBand { get; set; }
        public bool UseCustomTitleBand { get; set; }
        public Role Creator { get; set; }
        public TempletType TempletType { get; set; }
    }
}
