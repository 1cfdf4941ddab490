/*
 * Loads the report types once from ReportTypes.conf in the work path and exposes them through
 * GetAll. The list is built on first access under a double-checked lock. A missing file raises
 * ZalviMexException on that access, and since nothing is stored in that case, each later access
 * tries again. FileResolver must be assigned before the first call.
 */
using ZalviMex.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Designer.Interfaces.Repositories;
using ZalviMex.Viewer.Interfaces.Repositories;
using ZalviMex.Infrastructure.FileResolve;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace ZalviMex.Viewer.Interfaces.Implement.Repositories
{
    public class ReportTypeRepository : IReportTypeRepository
    {
        private object _lock = new object();
        /// <summary>
        /// Null until the first successful read.
        /// </summary>
        private List<ReportType> _reportTypes;

        protected List<ReportType> ReportTypes
        {
            get
            {
                if (_reportTypes == null)
                {
                    lock (_lock)
                    {
                        if (_reportTypes == null)
                        {
                            ReadFromXml();
                        }
                    }
                }
                return _reportTypes;
            }
        }

        /// <summary>
        /// 文件解析器
        /// </summary>
        public IFileResolver FileResolver { get; set; }


        public IEnumerable<ReportType> GetAll()
        {
            // AsEnumerable changes only the static type; callers enumerate the cached list itself.
            return ReportTypes.AsEnumerable();
        }

        private static string _fileName = "ReportTypes.conf";


        /// <summary>
        /// 从xml文件中读取报表类型
        /// </summary>
        private void ReadFromXml()
        {
            var xmlFile = Path.Combine(AppEnvironment.WorkPath, _fileName);
            if (File.Exists(xmlFile))
            {
                // A null result from the resolver becomes an empty list, so GetAll does not return
                // null after a successful load.
                _reportTypes = FileResolver.Resolve<List<ReportType>>(xmlFile) ?? new List<ReportType>();
            }
            else
            {
                throw new ZalviMexException("不存在报表类型配置！");
            }
        }
    }
}
