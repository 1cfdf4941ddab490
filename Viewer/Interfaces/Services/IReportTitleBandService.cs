/*
 * Contract that returns title components by template id, or all titles as keyed pairs of a string
 * and their text components.
 */
using System.Collections.Generic;
using Stimulsoft.Report.Components;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 表眉模板服务
    /// </summary>
    public interface IReportTitleBandService
    {
        List<StiComponent> Get(string TempletID);
        Dictionary<string, KeyValuePair<string, List<StiText>>> GetAll();
    }
}
