using ZalviMex.Models.ReportDefinitions;
using System.Collections.Generic;

namespace ZalviMex.Designer.Interfaces.Services
{
    /// <summary>
    /// 报表发布
    /// </summary>
    public interface IReportPublisher
    {
        /// <summary>
        /// 发布报表
        /// </summary>
        /// <param name="destDirectory">目标文件夹</param>
        /// <returns></returns>
        List<string> Publish(string destDirectory);
    }
}
