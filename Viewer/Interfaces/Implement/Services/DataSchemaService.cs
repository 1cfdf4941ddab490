/*
 * Builds report data from a schema file kept under the work path. Import has the subclass's
 * ResolveSchemaFile turn an external file into a dictionary and saves it. GetSchema exports a
 * DataSet structure from that saved file. GenerateData fills a copy of that structure with random
 * rows and writes them to Data.xml, and GetData reads the structure back, with those rows on
 * request, and caches it. GenerateForTable and GenerateRow share _currentId and _parentIds, which
 * GenerateData resets at the start of each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Xml;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using ZalviMex.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Viewer.Interfaces.Repositories;
using Stimulsoft.Report.Components;
using ZalviMex.StiReportExtensions.Winform;
using ZalviMex.StiReportExtensions.Winform.Components;
using ZalviMex.Viewer.Interfaces.Services;
using ZalviMex.Designer.Interfaces.Implement.Helper;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    public abstract class DataSchemaService : IDataSchemaService
    {
        #region 数据
        string FilePath => Path.Combine(AppEnvironment.WorkPath, "DataSchema.dct");
        string DataFilePath => Path.Combine(AppEnvironment.WorkPath, "Data.xml");
        /// <summary>
        /// Cached result of GetData; Import sets it back to null so the next GetData rebuilds it
        /// from the newly saved schema.
        /// </summary>
        DataSet TheSchema { get; set; }
        #endregion

        #region 对外接口
        public void GenerateData(string dataSetName, string rootTableName)
        {
            var schema = GetSchema(dataSetName);

            var data = new DataSet(schema.DataSetName);

            foreach (DataTable table in schema.Tables)
            {
                // Clone copies each table's columns and constraints but no rows, and no relations
                // are added, so the generated DataSet holds flat tables that WriteXml writes
                // without nesting.
                data.Tables.Add(table.Clone());
            }

            var table_root = data.Tables[rootTableName];

            // Ids restart at 1 and the parent map is emptied each run, so ids are numbered from 1
            // across all tables in generation order.
            _currentId = 1;
            _parentIds = new Dictionary<string, int>();
            // The root table gets one row, and each child table gets four rows per parent row; for
            // example, root 1, child 4, grandchild 16.
            GenerateForTable(schema, table_root, data, 1);
            SaveData(data);
        }

        public IEnumerable<string> Import(string path)
        {
            var dic = ResolveSchemaFile(path, out var messages);
            // Saves only when resolving reported no messages; otherwise the existing schema file
            // and cache stay as they were, and the messages go back to the caller.
            if (messages.Count == 0)
            {
                if (!Directory.Exists(Path.GetDirectoryName(FilePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                }

                dic.Save(FilePath);
                TheSchema = null;
            }
            return messages;
        }

        /// <summary>
        /// 加载从磁盘加载数据结构定义的缓存文件
        /// </summary>
        public void LoadDataSchema(IReportDesignTemplate template)
        {
            var designTemplate = template as ZalviMexDesignTemplate;
            if (designTemplate == null)
            {
                return;
            }

            // Throws before changing the template when no schema has been imported yet.
            if (!File.Exists(FilePath))
            {
                throw new ZalviMexException("请先通过界面上方菜单的【数据设置】->【导入标准数据源(Excel)】导入数据源定义文件！");
            }

            var variables = designTemplate.Dictionary.Variables.ToList(); //先记住从生产环境上载下来的变量
            designTemplate.Dictionary.Load(FilePath);
            foreach (var variable in variables)
            {
                designTemplate.Dictionary.Variables.Add(variable); //最后把变量挂上，优先数据场景里面上载下来的
            }
        }

        /// <summary>
        /// 获得数据，如果还没加载，则从磁盘加载，并生成测试数据；否则直接返回上次加载的数据
        /// </summary>
        public DataSet GetData(bool NeedLoadData)
        {
            // The cache check ignores NeedLoadData: once a DataSet with tables is cached, later
            // calls return it unchanged, whether or not Data.xml was read the first time.
            if (TheSchema != null && TheSchema.Tables.Count > 0)
            {
                return TheSchema;
            }

            TheSchema = GetSchema("Mars");
            // Relations are removed so that ReadXml loads the flat per-table elements that
            // SaveData wrote from a DataSet without relations.
            TheSchema.Relations.Clear();

            if (NeedLoadData)
            {
                // DTD processing is prohibited and there is no resolver, so the reader neither
                // processes document type declarations nor fetches external resources.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var reader = XmlReader.Create(DataFilePath, settings))
                {
                    TheSchema.ReadXml(reader);
                }
            }

            return TheSchema;
        }

        /// <summary>
        /// 获得结构定义
        /// </summary>
        public DataSet GetSchema(string dataSetName)
        {
            if (!File.Exists(FilePath))
            {
                throw new ZalviMexException("请先通过界面上方菜单的【数据设置】->【导入标准数据源(Excel)】导入数据源定义文件！");
            }

            var dict = new StiDictionary();
            dict.Load(FilePath);
            var schema = dict.ExportXMLSchema(dataSetName);

            foreach (DataTable table in schema.Tables)
            {
                foreach (DataColumn column in table.Columns)
                {
                    // Attribute mapping makes WriteXml put each column value in an attribute of
                    // the row element, and ReadXml expects the values there.
                    column.ColumnMapping = MappingType.Attribute;

                    if (column.DataType == typeof(DateTime))
                    {
                        // Unspecified mode writes and reads dates without time-zone offset
                        // conversion.
                        column.DateTimeMode = DataSetDateTime.Unspecified;
                    }
                }
            }

            return schema;
        }

        public void FilterData(StiDataSourcesCollection dataSources, List<string> filterSources)
        {
            // Keeps the sources named in filterSources and removes all others; the list is copied
            // first so that removal does not change the collection while it is enumerated.
            var ds = dataSources.ToList().Where(d => !filterSources.Contains(d.Name)).ToList();
            foreach (var s in ds)
            {
                dataSources.Remove(s);
            }
        }
        #endregion

        #region 功能函数
        void SaveData(DataSet data)
        {
            // FileMode.Create overwrites any earlier Data.xml.
            using (var fs = new FileStream(DataFilePath, FileMode.Create, FileAccess.Write))
            {
                data.WriteXml(fs);
            }
        }


        /// <summary>
        /// Next id to hand out, shared by all tables during one GenerateData run.
        /// </summary>
        int _currentId = 1;
        /// <summary>
        /// Key: 父表 Id
        /// Value：实际生成的 Id
        /// </summary>
        Dictionary<string, int> _parentIds = null;

        /// <summary>
        /// 产生某一个 Table 的数据
        /// </summary>
        void GenerateForTable(DataSet schema, DataTable table, DataSet data, int rowCount)
        {
            // Key under which this row's id is published; for example, table Order publishes
            // OrderId, which GenerateRow copies into a child column with exactly that name.
            string masterKeyName = table.TableName + "Id";
            for (int i = 0; i < rowCount; i++)
            {
                var row = GenerateRow(table);

                if (table.Columns.Contains("Id"))
                {
                    row["Id"] = _currentId;
                    // Published only while this row's children are generated and removed
                    // afterwards, so sibling rows and unrelated tables never see it.
                    _parentIds.Add(masterKeyName, _currentId);
                    _currentId++;

                    var childTables = GetChildTables(schema, table.TableName);
                    foreach (var childTable in childTables)
                    {
                        var dt = data.Tables[childTable];
                        // Each child table gets four rows per parent row, generated recursively
                        // before the parent row is added to its own table.
                        GenerateForTable(schema, dt, data, 4);
                    }
                    _parentIds.Remove(masterKeyName);
                }

                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// 取得直接子表
        /// </summary>
        HashSet<string> GetChildTables(DataSet schema, string tableName)
        {
            // A HashSet, so a child table linked by several relations is filled only once per
            // parent row.
            var result = new HashSet<string>();

            foreach (DataRelation relation in schema.Relations)
            {
                if (relation.ParentTable.TableName == tableName)
                {
                    // Relations whose names end in _Parent, _Root or _Glde are not followed, so
                    // those tables are not filled as children.
                    if (!relation.RelationName.EndsWith("_Parent") &&
                    !relation.RelationName.EndsWith("_Root") &&
                    !relation.RelationName.EndsWith("_Glde"))
                    {
                        result.Add(relation.ChildTable.TableName);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 生成行数据
        /// </summary>
        DataRow GenerateRow(DataTable table)
        {
            var row = table.NewRow();

            foreach (DataColumn column in table.Columns)
            {
                // These three columns stay at their default value in every generated row.
                if (column.ColumnName == "ParentId" ||
                    column.ColumnName == "RootId" ||
                    column.ColumnName == "GldeId")
                    continue;

                // The suffix test is case-sensitive. The column named exactly "Id" is left for
                // GenerateForTable, and other Id columns without a published parent id stay at
                // their default.
                if (column.ColumnName.EndsWith("Id"))
                {
                    if (column.ColumnName != "Id" && _parentIds.ContainsKey(column.ColumnName))
                    {
                        //这种情况是实际上用到了 Id 列的，如：分仓出库的 KHID
                        row[column] = _parentIds[column.ColumnName];
                    }
                }
                else
                {
                    // Throws ZalviMexException for column types that RandomDataGenerator does not
                    // handle.
                    var data = RandomDataGenerator.Create(column.DataType);
                    var lowerName = column.ColumnName.ToLowerInvariant();
                    if (column.DataType == typeof(string))
                    {
                        // The 50-character random string is cut to 12 characters for names ending
                        // in bh, xh or bm, and to 8 for names ending in dw, compared without
                        // regard to case; other strings keep all 50.
                        if (lowerName.EndsWith("bh") || lowerName.EndsWith("xh") || lowerName.EndsWith("bm"))
                        {
                            data = data.ToString().Substring(0, Math.Min(12, data.ToString().Length));
                        }
                        else if (lowerName.EndsWith("dw"))
                        {
                            data = data.ToString().Substring(0, Math.Min(8, data.ToString().Length));
                        }
                    }
                    row[column.ColumnName] = data;
                }
            }

            return row;
        }

        /// <summary>
        /// Subclasses parse the file at path into a dictionary and report problems in messages; an
        /// empty list is what lets Import save the result.
        /// </summary>
        protected abstract StiDictionary ResolveSchemaFile(string path, out List<string> messages);
        #endregion
    }
}
