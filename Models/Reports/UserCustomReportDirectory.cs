/*
 * A named user directory that lists report definitions by Guid; the list starts empty.
 */
using System;
using System.Collections.Generic;

namespace ZalviMex.Models.Reports
{
    /// <summary>
    /// 用户自定义报表目录
    /// </summary>
    public class UserCustomReportDirectory
    {
        public string Name { get; set; }
        public List<Guid> ReportDefs { get; set; } = new List<Guid>();
    }
}
