/*
 * Checks IDataSchemaService. It imports a workbook that describes tables into a data schema saved
 * in the work folder, generates sample rows from that schema, and loads or filters the data
 * sources of a design template. Workbooks are built with TestWorkbook: a row like "1、Order（订单）"
 * starts a table, and the rows under it give a number, code, label and type for each column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Stimulsoft.Report.Dictionary;
using Xunit;
using ZalviMex.Models;
using ZalviMex.StiReportExtensions.Winform;
using ZalviMex.Viewer.Interfaces.Services;
using AppContext = ZalviMex.Infrastructure.AppContext;

namespace ZalviMex.Tests
{
    [Collection("WorkPath")]
    public class DataSchemaTests
    {
        /// <summary>
        /// Field initializers run in order, so the service is resolved before the work path below
        /// is changed.
        /// </summary>
        readonly IDataSchemaService service = AppContext.CURRENT.Get<IDataSchemaService>();

        /// <summary>
        /// The assignment inside the initializer gives each new test instance its own process-wide
        /// work folder and keeps its path for building workbook files.
        /// </summary>
        readonly string work = AppEnvironment.WorkPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        [Fact]
        public void ImportedWorkbookGivesSchemaSampleDataAndDesignDictionary()
        {
            // Import returns a list of error messages, and an empty list means the workbook was
            // accepted.
            Assert.Empty(service.Import(TestWorkbook.CustomerOrder(work)));
            var schema = service.GetSchema("Mars");
            Assert.Equal(new[] { "Customer", "Order" }, schema.Tables.Cast<DataTable>().Select(t => t.TableName));
            // Relation names are sorted because only their set is asserted, not their order.
            Assert.Equal(new[] { "FK_Customer_Parent", "FK_Order_Customer" }, schema.Relations.Cast<DataRelation>().Select(r => r.RelationName).OrderBy(n => n));
            Assert.Equal(typeof(decimal), schema.Tables["Order"].Columns["Amount"].DataType);

            // Generating from "Customer" is expected to produce one customer and four orders that
            // all point at it.
            service.GenerateData("Mars", "Customer");
            var data = service.GetData(true);
            var customer = Assert.Single(data.Tables["Customer"].Rows.Cast<DataRow>());
            var orders = data.Tables["Order"].Rows.Cast<DataRow>().ToList();
            Assert.Equal(4, orders.Count);
            Assert.All(orders, o => Assert.Equal(customer["Id"], o["CustomerId"]));
            Assert.IsType<decimal>(orders[0]["Amount"]);
            Assert.IsType<DateTime>(orders[0]["OrderDate"]);
            Assert.IsType<string>(customer["Name"]);

            var template = new ZalviMexDesignTemplate();
            template.Dictionary.Variables.Add(new StiVariable { Name = "Year", Value = "2024" });
            // Loading the schema adds both tables as data sources and leaves the variable added
            // beforehand in place.
            service.LoadDataSchema(template);
            Assert.Equal(2, template.Dictionary.DataSources.Count);
            Assert.Equal("Year", Assert.Single(template.Dictionary.Variables).Name);
            // FilterData keeps only the sources named in the list, here leaving just Order.
            service.FilterData(template.Dictionary.DataSources, new List<string> { "Order" });
            Assert.Equal("Order", Assert.Single(template.Dictionary.DataSources).Name);
        }

        [Fact]
        public void BadWorkbooksAreReportedAndLeaveTheSchemaAlone()
        {
            // Before any import, GetSchema throws a ZalviMexException whose message mentions
            // 【数据设置】.
            Assert.Contains("【数据设置】", Assert.Throws<ZalviMexException>(() => service.GetSchema("Mars")).Message);
            Assert.Throws<FileNotFoundException>(() => service.Import(Path.Combine(work, "none.xlsx")));
            Assert.Empty(service.Import(TestWorkbook.CustomerOrder(work)));
            // The saved schema file is read now so the test can show a failed import does not
            // overwrite it.
            var dct = Path.Combine(work, "DataSchema.dct");
            var saved = File.ReadAllText(dct);

            var bad = Path.Combine(work, "bad.xlsx");
            TestWorkbook.Write(bad,
                new[] { "一、基础资料" },
                new[] { "1、Item（商品）" },
                new[] { "1", "Id", "主键", "integer", "", "是" },
                new[] { "2", "Price", "价格", "money", "", "否" },
                new[] { "3", "UnitId", "单位", "integer", "", "否" },
                new[] { "4", null, "备注", "string", "", "否" });
            // All errors are collected rather than stopping at the first. Row numbers are 1-based
            // sheet rows counting the heading rows, so Price is 第4行 and the row with a null code
            // is 第6行. UnitId is taken as a foreign key to a table Unit, which does not exist in
            // the workbook.
            Assert.Equal(new[] { "第4行：不支持指定的数据类型money！", "第6行编码为空！", "数据表Item指定外键UnitId的数据表Unit不存在！" }, service.Import(bad));
            // A workbook with any error leaves DataSchema.dct byte-for-byte as it was.
            Assert.Equal(saved, File.ReadAllText(dct));
        }

        [Fact]
        public void KeysToLaterTablesShortRowsAndNumberCellsAreRead()
        {
            var path = Path.Combine(work, "forward.xlsx");
            // Order refers to Customer before Customer is declared. The CustomerId row has only
            // four cells, and the Y2024 column has a label that looks like a number.
            TestWorkbook.Write(path,
                new[] { "一、业务" },
                new[] { "1、Order（订单）" },
                new[] { "1", "Id", "主键", "integer", "", "是" },
                new[] { "2", "CustomerId", "客户", "integer" },
                new[] { "3", "Y2024", "2024", "数值类型2" },
                new[] { "2、Customer（客户）" },
                new[] { "1", "Id", "主键", "integer", "", "是" });
            Assert.Empty(service.Import(path));
            var schema = service.GetSchema("Mars");
            // The forward reference still yields exactly one relation, and the three columns keep
            // their workbook order.
            Assert.Equal("FK_Order_Customer", Assert.Single(schema.Relations.Cast<DataRelation>()).RelationName);
            Assert.Equal(new[] { "Id", "CustomerId", "Y2024" }, schema.Tables["Order"].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        [Fact]
        public void EachGeneratedRowPointsAtItsOwnParent()
        {
            var path = Path.Combine(work, "three.xlsx");
            TestWorkbook.Write(path,
                new[] { "一、业务" },
                new[] { "1、Customer（客户）" },
                new[] { "1", "Id", "主键", "integer", "", "是" },
                new[] { "2、Order（订单）" },
                new[] { "1", "Id", "主键", "integer", "", "是" },
                new[] { "2", "CustomerId", "客户", "integer", "", "否" },
                new[] { "3、Line（明细）" },
                new[] { "1", "Id", "主键", "integer", "", "是" },
                new[] { "2", "OrderId", "订单", "integer", "", "否" });
            Assert.Empty(service.Import(path));
            // With three levels, one customer, four orders and four lines per order are expected.
            service.GenerateData("Mars", "Customer");
            var data = service.GetData(true);
            var orders = data.Tables["Order"].Rows.Cast<DataRow>().Select(r => (int)r["Id"]).ToList();
            var lines = data.Tables["Line"].Rows.Cast<DataRow>().ToList();
            // 4 orders × 4 lines each gives 16 lines.
            Assert.Equal(16, lines.Count);
            Assert.All(orders, id => Assert.Equal(4, lines.Count(l => (int)l["OrderId"] == id)));
            // 1 customer + 4 orders + 16 lines gives 21 rows, and all 21 Id values differ, so ids
            // are unique across tables, not just within each table.
            Assert.Equal(21, data.Tables.Cast<DataTable>().SelectMany(t => t.Rows.Cast<DataRow>()).Select(r => r["Id"]).Distinct().Count());
        }
    }
}
