/*
 * Keeps the user's custom report directories in UserData\CustomReportDir.json under the work path.
 * Every call reads or writes the whole list through FileResolver, with no caching in between.
 */
using ZalviMex.Models.Reports;
using ZalviMex.Viewer.Interfaces.Services;
using ZalviMex.Infrastructure.FileResolve;
using System.Collections.Generic;
using System;
using System.Linq;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    public class UserCustomReportDirectoryService : IUserCustomReportDirectoryService
    {
        public IFileResolver FileResolver { get; set; }

        protected string FilePath
        {
            get
            {
                return System.IO.Path.Combine(Models.AppEnvironment.WorkPath, @"UserData\CustomReportDir.json");
            }
        }

        public IList<UserCustomReportDirectory> Get()
        {
            // A null result from the resolver becomes an empty list.
            return FileResolver.Resolve<List<UserCustomReportDirectory>>(FilePath) ?? new List<UserCustomReportDirectory>();
        }

        public void Set(IEnumerable<UserCustomReportDirectory> value)
        {
            FileResolver.Save(FilePath, value.ToList());
        }

        public void Fix(HashSet<Guid> reportDefs)
        {
            // Fix trims each directory's ReportDefs to the ids found in reportDefs, then writes
            // all directories back. For example, a directory holding A and B, given reportDefs
            // {A}, keeps only A. Directories left empty are kept.
            var directories = Get();
            foreach (var item in directories)
            {
                item.ReportDefs = item.ReportDefs.Where(r => reportDefs.Contains(r)).ToList();
            }
            Set(directories);
        }
    }
}
