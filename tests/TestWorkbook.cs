using System.IO;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace ZalviMex.Tests
{
    /// <summary>
    /// Writes data-definition workbooks as MarsDataSchemaService reads them: one sheet, texts as shared
    /// strings, whole numbers inline.
    /// </summary>
    internal static class TestWorkbook
    {
        /// <summary>
        /// A cell that parses as an int is written as a number without a data type, as Excel writes
        /// it, null as a cell without a value.
        /// </summary>
        public static void Write(string path, params string[][] rows)
        {
            using (var document = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                var workbook = document.AddWorkbookPart();
                workbook.Workbook = new Workbook();
                var strings = workbook.AddNewPart<SharedStringTablePart>();
                strings.SharedStringTable = new SharedStringTable();
                var sheet = workbook.AddNewPart<WorksheetPart>();
                var data = new SheetData();
                sheet.Worksheet = new Worksheet(data);
                workbook.Workbook.AppendChild(new Sheets(new Sheet { Id = workbook.GetIdOfPart(sheet), SheetId = 1, Name = "Sheet1" }));
                uint rowIndex = 1;
                foreach (var values in rows)
                {
                    var row = data.AppendChild(new Row { RowIndex = rowIndex++ });
                    foreach (var value in values)
                    {
                        var cell = row.AppendChild(new Cell());
                        if (value == null)
                        {
                            continue;
                        }
                        if (int.TryParse(value, out _))
                        {
                            cell.CellValue = new CellValue(value);
                            continue;
                        }
                        cell.DataType = CellValues.SharedString;
                        cell.CellValue = new CellValue(strings.SharedStringTable.ChildElements.Count.ToString());
                        strings.SharedStringTable.AppendChild(new SharedStringItem(new Text(value)));
                    }
                }
            }
        }

        /// <summary>
        /// Customer (Id, Name, ParentId) and Order (Id, CustomerId, Amount, OrderDate) in dir; returns the path.
        /// </summary>
        public static string CustomerOrder(string dir)
        {
            var path = Path.Combine(dir, "CustomerOrder.xlsx");
            Write(path,
                new[] { "一、基础资料" },
                new[] { "1、Customer（客户）" },
                new[] { "1", "Id", "主键", "integer", "", "是" },
                new[] { "2", "Name", "名称", "string", "", "否" },
                new[] { "3", "ParentId", "上级", "integer", "", "否" },
                new[] { "2、Order（订单）" },
                new[] { "1", "Id", "主键", "integer", "", "是" },
                new[] { "2", "CustomerId", "客户", "integer", "", "否" },
                new[] { "3", "Amount", "金额", "数值类型2", "", "否" },
                new[] { "4", "OrderDate", "日期", "date", "", "否" });
            return path;
        }
    }
}
