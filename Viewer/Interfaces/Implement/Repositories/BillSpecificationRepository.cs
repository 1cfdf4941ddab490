/*
 * Loads bill specifications from BillSpecifications.conf under the work path on first access, then
 * serves lookups from that in-memory list. The BillSpecifications property builds the list under a
 * double-checked lock, so FileResolver must be assigned before the first Get or GetAll call. Once
 * loaded, the list is never reloaded, so later edits to the file are not seen.
 */
using ZalviMex.Mars.Models.ReportDefinitions;
using ZalviMex.Models;
using ZalviMex.Viewer.Interfaces.Repositories;
using ZalviMex.Infrastructure.FileResolve;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace ZalviMex.Viewer.Interfaces.Implement.Repositories
{
    public class BillSpecificationRepository : IBillSpecificationRepository
    {
        private object _lock = new object();
        /// <summary>
        /// Stays null until the first successful read and is never reset afterwards.
        /// </summary>
        private List<BillSpecification> _billSpecifications;

        protected List<BillSpecification> BillSpecifications
        {
            get
            {
                if (_billSpecifications == null)
                {
                    lock (_lock)
                    {
                        if (_billSpecifications == null)
                        {
                            ReadFromXml();
                        }
                    }
                }
                return _billSpecifications;
            }
        }

        /// <summary>
        /// 文件解析器
        /// </summary>
        public IFileResolver FileResolver { get; set; }


        public BillSpecification Get(string code)
        {
            // Matches Code with ordinal, case-sensitive equality and returns null when nothing
            // matches. If codes repeat, the entry that comes first in the file wins.
            return BillSpecifications.FirstOrDefault(x => x.Code == code);
        }


        public IEnumerable<BillSpecification> GetAll()
        {
            return BillSpecifications.AsEnumerable();
        }

        private static string _fileName = "BillSpecifications.conf";


        /// <summary>
        /// 从xml文件中读取清单规范
        /// </summary>
        private void ReadFromXml()
        {
            var xmlFile = System.IO.Path.Combine(ZalviMex.Models.AppEnvironment.WorkPath, _fileName);
            if (System.IO.File.Exists(xmlFile))
            {
                // A missing file throws below. A file that resolves to null gives an empty list,
                // so a successful load never leaves the property null.
                _billSpecifications = FileResolver.Resolve<List<BillSpecification>>(xmlFile) ?? new List<BillSpecification>();
            }
            else
            {
                throw new ZalviMexException("不存在清单规范配置！");
            }
        }
    }
}
