/*
 * Contract for data schemas. Importing from a path returns names, a template can have its schema
 * loaded, schemas and data come back as DataSets, and Stimulsoft data sources can be filtered by a
 * list of names.
 */
using System.Collections.Generic;
using System.Data;
using Stimulsoft.Report.Dictionary;
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 数据结构定义服务
    /// </summary>
    public interface IDataSchemaService
    {
        void GenerateData(string dataSetName, string rootTableName);
        IEnumerable<string> Import(string path);
        void LoadDataSchema(IReportDesignTemplate template);
        DataSet GetData(bool NeedLoadData);
        DataSet GetSchema(string dataSetName);
        void FilterData(StiDataSourcesCollection dataSources, List<string> filterSources);
    }
}
