/*
 * Reads the first worksheet of an Excel workbook row by row and builds a Stimulsoft report
 * dictionary of tables, columns and relations from it. Each row is classified by its first cell as
 * a numbered category heading, a numbered table title with a name and a bracketed alias, a column
 * row whose first cell is a whole number, or something to skip. Tables attach to the latest
 * category and columns attach to the latest table, so row order in the sheet matters. Once all
 * rows are read, columns named ParentId, RootId or GldeId become self relations, and other columns
 * ending in Id become relations to the table of that name. Parsing problems are collected as
 * messages, while a blank or missing path throws.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using ZalviMex.Viewer.Interfaces.Services;
using Stimulsoft.Report.Dictionary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    public class MarsDataSchemaService : DataSchemaService, IDataSchemaService
    {
        /// <summary>
        /// 数据分组正则表达式
        /// </summary>
        private readonly Regex _categoryNameRegex = new Regex(@"[一二三四五六七八九十]+、(.+)",
            RegexOptions.Compiled |
            RegexOptions.Singleline |
            RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// 数据表正则表达式
        /// </summary>
        private readonly Regex _tableNameRegex = new Regex(@"[1-9][0-9]*、([a-zA-Z0-9_]+)[(（]([^)]+)[)）]",
            RegexOptions.Compiled |
            RegexOptions.Singleline |
            RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// 外键字段正则表达式
        /// </summary>
        private readonly Regex _foreignKeyRegex = new Regex(@"^([a-zA-z0-9_]+)Id$",
            RegexOptions.Compiled |
            RegexOptions.Singleline |
            RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// 数据类型映射
        /// </summary>
        private readonly Dictionary<string, Type> _typeMaps;

        /// <summary>
        /// 可空数据类型映射
        /// </summary>
        private readonly Dictionary<string, Type> _nullableTypeMaps;

        /// <summary>
        /// 列映射
        /// </summary>
        private readonly Dictionary<int, string> _columnNameMaps;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MarsDataSchemaService()
        {
            _typeMaps = new Dictionary<string, Type>();
            _typeMaps.Add("integer", typeof(int));
            _typeMaps.Add("string", typeof(string));
            _typeMaps.Add("date", typeof(DateTime));
            _typeMaps.Add("boolean", typeof(bool));
            _typeMaps.Add("数值类型2", typeof(decimal));
            _typeMaps.Add("数值类型4", typeof(decimal));
            _typeMaps.Add("数值类型6", typeof(decimal));

            _nullableTypeMaps = new Dictionary<string, Type>()
            {
                { "integer", typeof(int?) },
                { "string", typeof(string) },
                { "date", typeof(DateTime?) },
                { "boolean", typeof(bool?) },
                { "数值类型2", typeof(decimal?)},
                { "数值类型4", typeof(decimal?)},
                { "数值类型6", typeof(decimal?)}
            };

            _columnNameMaps = new Dictionary<int, string>();
            _columnNameMaps.Add(1, "编码");
            _columnNameMaps.Add(2, "中文解释");
            _columnNameMaps.Add(3, "数据类型");
        }

        /// <summary>
        /// Opens the workbook read-only. If parsing throws, the result is null and messages holds
        /// only that exception's message, so messages gathered before the failure are lost.
        /// </summary>
        protected override StiDictionary ResolveSchemaFile(string path, out List<string> messages)
        {
            StiDictionary dictionary;
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException(nameof(path));
            }
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("指定的数据定义Excel文件不存在", path);
            }
            dictionary = null;
            var document = SpreadsheetDocument.Open(path, false);
            try
            {
                // Takes the first Sheet element in workbook order, whatever its name, and uses its
                // relationship id to find the worksheet part.
                var sheetId = (document.WorkbookPart.Workbook.Sheets.FirstChild as Sheet).Id;
                // Get the corresponding worksheet for the given sheet id.
                var ws = (document.WorkbookPart.GetPartById(sheetId) as WorksheetPart).Worksheet;
                // Get all the shared strings from the shared string table
                var sharedContents = document.WorkbookPart.SharedStringTablePart.SharedStringTable.ChildElements;
                dictionary = this.ResolveDictionary(sharedContents, ws, out messages);
            }
            catch (Exception ex)
            {
                messages = new List<string>();
                messages.Add(ex.Message);
            }
            finally
            {
                // Runs in finally so the file is released even when parsing fails.
                document.Close();
                //Disposes the document.
                document.Dispose();
            }
            return dictionary;
        }

        /// <summary>
        /// Carries categoryName and currentTable from row to row. A table row before any category
        /// gets an empty category prefix in its NameInSource, because string.Format writes a null
        /// argument as an empty string.
        /// </summary>
        private StiDictionary ResolveDictionary(OpenXmlElementList sharedContents, Worksheet ws, out List<string> messages)
        {
            messages = new List<string>();
            var dictionary = new StiDictionary();
            RowType rowType;
            StiDataTableSource currentTable = null;
            string categoryName = null;
            StiDataColumn column = null;
            // Categories are renumbered in sheet order with a two-digit prefix whatever numeral
            // the sheet uses; the third heading becomes "03、" plus its name. The counter still
            // advances when a heading falls back to "Demo".
            int categoryIndex = 1;
            foreach (var row in ws.Descendants<Row>())
            {
                rowType = this.GetRowType(sharedContents, row);
                switch (rowType)
                {
                    case RowType.DataCategory:
                        categoryName = string.Format("{0}、{1}", (categoryIndex++).ToString("00"),
                            this.ResolveCategory(row, sharedContents, messages));
                        break;
                    case RowType.DataTable:
                        // 解析数据表信息
                        currentTable = this.ResolveDataTable(categoryName, row, sharedContents, messages);
                        // A table title that fails to parse leaves currentTable null, so the
                        // column rows under it are dropped without their own messages.
                        if (currentTable != null)
                            dictionary.DataSources.Add(currentTable);
                        break;
                    case RowType.HeaderColumn:
                        // 解析数据表列信息
                        column = this.ResolveDataTableColumn(row, sharedContents, messages);
                        // A column row before any table, or one that returned null, is not added.
                        if (currentTable != null && column != null)
                            currentTable.Columns.Add(column);
                        break;
                    case RowType.Other:
                        // 忽略保留行
                        break;
                }
            }

            // 解析数据表之间的外键关系：所有表都已读入，外键可指向后面的表
            foreach (StiDataTableSource table in dictionary.DataSources)
                this.ResolveDataRelations(dictionary, table, messages);
            return dictionary;
        }

        private string ResolveCategory(Row row, OpenXmlElementList sharedContents, List<string> messages)
        {
            // Reads the first cell as a shared-string index without checking its type; GetRowType
            // already confirmed a shared-string cell before this is called.
            int stringIndex = Convert.ToInt32(row.Descendants<Cell>().First().CellValue.InnerText);
            string categoryName = sharedContents[stringIndex].InnerText.Trim();
            var match = this._categoryNameRegex.Match(categoryName);
            if (match.Success)
            {
                return match.Groups[1].Value;
            }
            messages.Add(string.Format("第{0}行：无法解析分组！", row.RowIndex.Value));
            // A heading that does not match still yields the name "Demo", plus a message.
            return "Demo";
        }

        private StiDataTableSource ResolveDataTable(string categoryName, Row row, OpenXmlElementList sharedContents, List<string> messages)
        {
            int stringIndex = Convert.ToInt32(row.Descendants<Cell>().First().CellValue.InnerText);
            string tableName = sharedContents[stringIndex].InnerText.Trim();
            var match = this._tableNameRegex.Match(tableName);
            if (!match.Success)
            {
                messages.Add(string.Format("第{0}行：无法解析数据表!", row.RowIndex.Value));
                return null;
            }
            var table = new StiDataTableSource();
            table.Name = match.Groups[1].Value;
            table.Alias = match.Groups[2].Value;
            // Qualifies the table name with the numbered category; for category "02、Sales" and
            // table Order this gives "02、Sales.Order".
            table.NameInSource = string.Format("{0}.{1}", categoryName, table.Name);
            return table;
        }

        private StiDataColumn ResolveDataTableColumn(Row row, OpenXmlElementList sharedContents, List<string> messages)
        {
            var cells = row.Descendants<Cell>().ToList();
            bool isValid = true;
            // Cells are taken by their position among the row's cell elements, so index 1 is the
            // second element present, not necessarily column B. Indices 1 to 3 must hold code,
            // caption and data type; a position past the last element reads as an empty cell.
            for (int i = 1; i <= 3; ++i)
            {
                if (cells.ElementAtOrDefault(i)?.CellValue == null)
                {
                    messages.Add(string.Format("第{0}行{1}为空！", row.RowIndex.Value, this._columnNameMaps[i]));
                    isValid = false;
                }
            }
            if (!isValid)
            {
                return null;
            }
            var column = new StiDataColumn();
            // The cell element at index 5 decides nullability: only the exact text "是" gives the
            // non-nullable type, and any other text, an empty cell or a missing cell gives the
            // nullable one, which is what isRequired being true selects.
            bool isRequired = this.GetCellValue(cells.ElementAtOrDefault(5), sharedContents) != "是";
            column.Name = this.GetCellValue(cells[1], sharedContents);
            column.Alias = this.GetCellValue(cells[2], sharedContents);
            var dataTypeName = this.GetCellValue(cells[3], sharedContents);
            // An unknown type name still returns the column with Type not set here, plus a
            // message, so the column is added to its table.
            if (this._typeMaps.ContainsKey(dataTypeName))
            {
                column.Type = isRequired ? this._nullableTypeMaps[dataTypeName] : this._typeMaps[dataTypeName];
            }
            else
            {
                messages.Add(string.Format("第{0}行：不支持指定的数据类型{1}！", row.RowIndex.Value, dataTypeName));
            }

            return column;
        }

        /// <summary>
        /// Returns an empty string for a missing cell or value. Shared-string cells are looked up
        /// and trimmed, and any other cell returns its stored text unchanged, so numbers come back
        /// as their raw text.
        /// </summary>
        private string GetCellValue(Cell cell, OpenXmlElementList sharedContents)
        {
            if (cell == null || cell.CellValue == null)
            {
                return string.Empty;
            }
            if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString)
            {
                int stringIndex = Convert.ToInt32(cell.CellValue.InnerText);
                return sharedContents[stringIndex].InnerText.Trim();
            }
            return cell.CellValue.InnerText;
        }

        private void ResolveDataRelations(StiDictionary dictionary, StiDataTableSource table, List<string> messages)
        {
            // Rebuilt on every call, once per table. Two tables with the same Name make Add throw,
            // which ResolveSchemaFile catches, and the whole result becomes null.
            Dictionary<string, StiDataTableSource> tableMaps = new Dictionary<string, StiDataTableSource>();
            dictionary.DataSources.ToList().ForEach(x =>
            {
                tableMaps.Add(x.Name, x as StiDataTableSource);
            });

            foreach (StiDataColumn column in table.Columns)
            {
                StiDataRelation relation;
                // These three names are checked before the foreign key pattern, so ParentId is
                // never looked up as a table called Parent.
                if (column.Name == "ParentId" || column.Name == "RootId" || column.Name == "GldeId")
                {
                    relation = this.ResolveSelfRelation(table, column, messages);
                }
                else
                {
                    relation = this.ResolveOuterRelation(table, column, tableMaps, messages);
                }
                if (relation != null)
                {
                    dictionary.Relations.Add(relation);
                }
            }
        }

        private StiDataRelation ResolveSelfRelation(StiDataTableSource table, StiDataColumn column, List<string> messages)
        {
            StiDataRelation relation = null;
            // The self relation needs a column named exactly Id in the same table; without one
            // only a message is added.
            var primaryKey = table.Columns.ToList().FirstOrDefault(x => x.Name == "Id");
            if (primaryKey == null)
            {
                messages.Add(string.Format("数据表{0}不存在主键Id！", table.Name));
            }
            else
            {
                // Every "Id" in the column name is removed, so table Node with ParentId gives
                // "FK_Node_Parent". The Id column is the parent key and the named column the child
                // key, both in the same table.
                relation = new StiDataRelation(string.Format("FK_{0}_{1}", table.Name, column.Name.Replace("Id", string.Empty)),
                    table, table, new string[] { primaryKey.Name }, new string[] { column.Name });
                switch (column.Name)
                {
                    case "ParentId":
                        relation.Alias = "父级";
                        break;
                    case "RootId":
                        relation.Alias = "根节点";
                        break;
                    case "GldeId":
                        relation.Alias = "关联定额";
                        break;
                }
            }
            return relation;
        }

        private StiDataRelation ResolveOuterRelation(StiDataTableSource table, StiDataColumn column, Dictionary<string, StiDataTableSource> tableMaps, List<string> messages)
        {
            var match = this._foreignKeyRegex.Match(column.Name);
            if (!match.Success)
            {
                return null;
            }
            var tableName = match.Groups[1].Value;
            if (string.IsNullOrEmpty(tableName))
            {
                return null;
            }
            // The lookup is a case-sensitive match on table Name, so the captured prefix must
            // equal an existing table name exactly.
            if (!tableMaps.ContainsKey(tableName))
            {
                messages.Add(string.Format("数据表{0}指定外键{1}的数据表{2}不存在！", table.Name, column.Name, tableName));
                return null;
            }
            var masterTable = tableMaps[tableName];
            var primaryKey = masterTable.Columns.ToList().FirstOrDefault(x => x.Name == "Id");
            if (primaryKey == null)
            {
                messages.Add(string.Format("数据表{0}不存在主键Id！", masterTable.Name));
                return null;
            }
            // The master table is the parent side; for an Order table with CustomerId this gives
            // "FK_Order_Customer", joining Customer.Id to Order.CustomerId.
            var relation = new StiDataRelation(string.Format("FK_{0}_{1}", table.Name, masterTable.Name),
                    masterTable, table, new string[] { primaryKey.Name }, new string[] { column.Name });
            // The alias is a fixed prefix followed by the master table's alias.
            relation.Alias = "所属" + masterTable.Alias;
            return relation;
        }

        /// <summary>
        /// 判断行类型
        /// </summary>
        private RowType GetRowType(OpenXmlElementList sharedContents, Row row)
        {
            // Looks only at the first cell element of the row. Shared-string text is tested
            // against the category pattern before the table pattern, and text matching neither,
            // such as a heading row, becomes Other. A non-shared-string cell counts as a column
            // row only when its text parses as a whole number, so "1.5" or a date serial with a
            // fraction becomes Other.
            var cell = row.Descendants<Cell>().FirstOrDefault();
            if (cell == null || cell.CellValue == null)
            {
                return RowType.Other;
            }
            int index;
            if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString)
            {
                index = Convert.ToInt32(cell.CellValue.InnerText);
                string text = sharedContents[index].InnerText.Trim();
                if (this._categoryNameRegex.IsMatch(text))
                {
                    return RowType.DataCategory;
                }
                if (this._tableNameRegex.IsMatch(text))
                {
                    return RowType.DataTable;
                }
            }
            else if (int.TryParse(cell.CellValue.InnerText, out index))
            {
                return RowType.HeaderColumn;
            }
            return RowType.Other;
        }


        /// <summary>
        /// Row kinds returned by GetRowType; ResolveDictionary ignores Other.
        /// </summary>
        private enum RowType
        {
            DataCategory,
            DataTable,
            HeaderColumn,
            Other
        }
    }
}
