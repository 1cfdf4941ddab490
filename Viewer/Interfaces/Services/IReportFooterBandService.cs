/*
 * Contract that returns footer components by template id, or all footers as keyed pairs of a
 * string and their text components.
 */
using System.Collections.Generic;
using Stimulsoft.Report.Components;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 表脚模板服务
    /// </summary>
    public interface IReportFooterBandService
    {
        Dictionary<string, KeyValuePair<string, List<StiText>>> GetAll();
        List<StiComponent> Get(string TempletID);
    }
}
