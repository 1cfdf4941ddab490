/*
 * Each test gets a fresh work folder holding the Customer/Order schema from TestWorkbook, with
 * generated data in it, and then queries report data through IReportDataProvideService. The tests
 * check the returned DataSet, the cache files, the HTTP response logs and the validation logs,
 * which sit under the application base directory and not the work folder. Edit rewrites Data.xml
 * between queries, so a changed answer shows the provider was asked again and an unchanged one
 * shows the cache answered. Poll waits for files that appear after a call has returned. Dispose
 * stops the provider after each test, and some tests stop it earlier to force cache-only answers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using DataProvider;
using Xunit;
using ZalviMex.Infrastructure.Helpers;
using ZalviMex.Mars.Models;
using ZalviMex.Models;
using ZalviMex.Viewer.Interfaces.Implement.Helpers;
using ZalviMex.Viewer.Interfaces.InfrastructureServices;
using ZalviMex.Viewer.Interfaces.Services;
using AppContext = ZalviMex.Infrastructure.AppContext;
using DataParameter = ZalviMex.Models.Reports.DataParameter;
using ReportDataRequest = ZalviMex.Viewer.Interfaces.Implement.InfrustractureServices.ReportDataRequest;

namespace ZalviMex.Tests
{
    /// <summary>
    /// Data.xml from the Customer/Order workbook (Customer's Name set to this test's filter id) is served by
    /// the data provider stand-in on a free loopback port. The cache is a context singleton keyed by data
    /// source, filter id and parameters, so every test has its own filter id.
    /// </summary>
    [Collection("WorkPath")]
    public class ReportDataTests : IDisposable
    {
        readonly IReportDataProvideService service = AppContext.CURRENT.Get<IReportDataProvideService>();
        readonly IReportDataCacheService cache = AppContext.CURRENT.Get<IReportDataCacheService>();
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so suffixes such as "x" or "bad"
        /// make new cache keys that differ from this one.
        /// </summary>
        readonly string filterId = Guid.NewGuid().ToString("N");
        readonly string dataFile;
        readonly DataSet schema;
        readonly List<DataParameter> parameters;
        readonly DataProviderServer provider;
        /// <summary>
        /// The workbook defines only Customer and Order, so every default query also asks for a
        /// table the schema does not have.
        /// </summary>
        static readonly string[] names = { "Order", "Customer", "Nope" };
        /// <summary>
        /// This puts the application base directory first, then the given parts. Base("Caches",
        /// "ReportDataCaches") is one example.
        /// </summary>
        static string Base(params string[] parts) => Path.Combine(new[] { AppDomain.CurrentDomain.BaseDirectory }.Concat(parts).ToArray());
        /// <summary>
        /// This is in the same yyyyMMdd form as the date folders that the response and validation
        /// logs are written to.
        /// </summary>
        static string Today => DateTime.Today.ToString("yyyyMMdd");

        public ReportDataTests()
        {
            // WorkPath is static and shared, so the "WorkPath" collection keeps these tests from
            // running at the same time as the other classes that set it.
            AppEnvironment.WorkPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var schemas = AppContext.CURRENT.Get<IDataSchemaService>();
            schemas.Import(TestWorkbook.CustomerOrder(AppEnvironment.WorkPath));
            schemas.GenerateData("Mars", "Customer");
            schema = schemas.GetSchema("Mars");
            // Edit loads this file, so it has to exist by the time import and generation are done.
            dataFile = Path.Combine(AppEnvironment.WorkPath, "Data.xml");
            var customer = Edit(d => d.Root.Element("Customer"), c => c.SetAttributeValue("Name", filterId));
            // The first Customer's Id becomes the only query parameter, which limits Order rows to
            // that customer.
            parameters = new List<DataParameter> { new DataParameter { Name = "CustomerId", Value = customer.Attribute("Id").Value } };
            // Port 0 makes the OS pick a free loopback port. The listener is stopped straight
            // after the port is read, so DataProviderServer can bind to it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            provider = new DataProviderServer(port, dataFile);
            MarsAppEnvironment.DataProviderPath = $"http://127.0.0.1:{port}/";
        }

        public void Dispose() => provider.Dispose();

        /// <summary>
        /// Changes Data.xml through the element that pick finds.
        /// </summary>
        XElement Edit(Func<XDocument, XElement> pick, Action<XElement> change)
        {
            var doc = XDocument.Load(dataFile);
            var element = pick(doc);
            change(element);
            doc.Save(dataFile);
            return element;
        }

        /// <summary>
        /// This calls find up to 100 times, 100 ms apart, which is about ten seconds in all. The
        /// sleep runs in the loop's step, so it also follows the last try before null is returned.
        /// For example, a file that shows up on the third try is returned after about 200 ms.
        /// </summary>
        static T Poll<T>(Func<T> find) where T : class
        {
            for (var i = 0; i < 100; i++, Thread.Sleep(100))
            {
                try
                {
                    var found = find();
                    if (found != null)
                    {
                        return found;
                    }
                }
                catch (IOException)
                {
                    // Still being written.
                }
            }
            return null;
        }

        void AssertCustomerOrders(DataSet data)
        {
            // Assert.Single needs exactly one Customer row, and its Name must be this test's
            // filter id.
            Assert.Equal(filterId, Assert.Single(data.Tables["Customer"].Rows.Cast<DataRow>())["Name"]);
            Assert.Equal(4, data.Tables["Order"].Rows.Count);
            Assert.All(data.Tables["Order"].Rows.Cast<DataRow>(), r => Assert.Equal(parameters[0].Value, r["CustomerId"].ToString()));
        }

        /// <summary>
        /// When no tables are passed, the default names are used, including the unknown "Nope".
        /// </summary>
        Task<DataSet> Query(string filter, params string[] tables) => service.GetReportDataAsync(tables.Length > 0 ? tables : names, filter, parameters, schema, CancellationToken.None);

        [Fact]
        public async Task ReportDataComesFromTheProviderAndIsLogged()
        {
            AssertCustomerOrders(await Query(filterId));
            // The schema DataSet is only a description. Data goes into the returned set, and the
            // schema's tables stay empty.
            Assert.All(schema.Tables.Cast<DataTable>(), t => Assert.Empty(t.Rows));
            var logs = Base("HttpLogs", "Responses", Today);
            // The response body is logged asynchronously. A log counts only if it holds this
            // test's filter id, because other tests write to the same date folder.
            Assert.NotNull(Poll(() => Directory.Exists(logs) ? Directory.GetFiles(logs).FirstOrDefault(f => File.ReadAllText(f).Contains(filterId)) : null));
        }

        [Fact]
        public async Task CachedDataOutlivesTheProviderWhoseFailureIsThrown()
        {
            await Query(filterId);
            // With the provider gone, the only way the next query can succeed is from the cache
            // entry filled by the call before.
            provider.Dispose();
            AssertCustomerOrders(await Query(filterId));
            // A new filter id misses the cache, so the request is sent. The async path throws a
            // WebException, while the sync path throws exactly Exception, because Assert.Throws
            // does not accept derived types.
            await Assert.ThrowsAsync<WebException>(() => Query(filterId + "x"));
            Assert.Throws<Exception>(() => service.GetReportDataSync(names, filterId + "y", parameters, schema));
        }

        [Fact]
        public async Task LargeDataGoesToAFileSmallStaysInMemoryRefreshEmptiesClearDeletes()
        {
            // A fresh cache folder, in case a test run beside this one cleared the shared one.
            cache.ReFresh();
            Edit(d => d.Root.Element("Customer"), c => c.SetAttributeValue("Name", filterId + new string('x', 1024 * 1024)));
            await Query(filterId);
            // The file name is the key from ReportDataKeyGenerator. Poll also gets past
            // IOException while the file is still being written.
            var file = Poll(() => Directory.GetFiles(Base("Caches", "ReportDataCaches"), ReportDataKeyGenerator.Generate("Customer", filterId, parameters) + ".rptdata", SearchOption.AllDirectories).FirstOrDefault());
            Assert.NotNull(file);
            Assert.NotNull(Poll(() => cache.GetSync("Customer", filterId, parameters)));
            Assert.NotNull(cache.GetSync("Order", filterId, parameters));
            Assert.Empty(Directory.GetFiles(Base("Caches"), ReportDataKeyGenerator.Generate("Order", filterId, parameters) + ".rptdata", SearchOption.AllDirectories));
            provider.Dispose();
            // The provider is stopped, so the padded name can only come from the file-backed cache
            // entry.
            Assert.StartsWith(filterId + "xxx", (string)(await Query(filterId)).Tables["Customer"].Rows[0]["Name"]);

            // ReFresh drops the in-memory entries. ClearAsync then deletes cache files, anything
            // in Temp and today's response logs.
            cache.ReFresh();
            Assert.Null(cache.GetSync("Order", filterId, parameters));
            var temp = Path.Combine(Directory.CreateDirectory(Base("Temp")).FullName, filterId);
            File.WriteAllText(temp, "");
            await cache.ClearAsync();
            Assert.False(File.Exists(file) || File.Exists(temp) || Directory.Exists(Base("HttpLogs", "Responses", Today)));
        }

        [Fact]
        public async Task ParallelReadsFindEveryCachedItem()
        {
            cache.ReFresh();
            var keys = Enumerable.Range(0, 500).Select(i => i.ToString()).ToList();
            foreach (var key in keys)
            {
                await cache.CacheAsync(key, filterId, parameters, new MemoryStream(new byte[1]));
            }
            var misses = 0;
            // 200000 reads spread over 500 keys hit each key 400 times. Any null result counts as
            // a miss, and the count is made thread-safe with Interlocked.
            Parallel.For(0, 200000, i =>
            {
                if (cache.GetSync(keys[i % keys.Count], filterId, parameters) == null)
                {
                    Interlocked.Increment(ref misses);
                }
            });
            Assert.Equal(0, misses);
        }

        [Fact]
        public async Task BadValueIsLoggedGoodDataIsNot()
        {
            await Query(filterId);
            // ElementAt(2) is the third Order, which the log message numbers as row 3.
            Edit(d => d.Root.Elements("Order").ElementAt(2), o => o.SetAttributeValue("Amount", "abc"));
            // The new filter id makes the query reach the provider and read the edited data,
            // rather than the cached good copy.
            await Assert.ThrowsAsync<FormatException>(() => Query(filterId + "bad"));
            var log = Base("DataValidate", Today, ReportDataKeyGenerator.Generate("Order", filterId + "bad", parameters) + ".txt");
            Assert.Contains("第3行数据：属性[Amount]的值“abc”", Poll(() => File.Exists(log) && File.ReadAllText(log).Length > 0 ? File.ReadAllText(log) : null));
            // The earlier query with good data created no validation log under its own key.
            Assert.False(File.Exists(Base("DataValidate", Today, ReportDataKeyGenerator.Generate("Order", filterId, parameters) + ".txt")));
        }

        [Fact]
        public async Task SyncAndScriptQueriesFillTheDataSet()
        {
            AssertCustomerOrders(service.GetReportDataSync(names, filterId, parameters, schema));
            AssertCustomerOrders(service.GetReportDataSync("Mars", filterId, "select", parameters, schema));
            AssertCustomerOrders(await service.GetReportDataAsync("Mars", filterId + "a", "select", parameters, schema));
            // Another script for the same source, filter and parameters is not answered from the first one's cache.
            Edit(d => d.Root.Element("Customer"), c => c.SetAttributeValue("Name", "新"));
            Assert.Equal("新", service.GetReportDataSync("Mars", filterId, "select Name", parameters, schema).Tables["Customer"].Rows[0]["Name"]);
            // This bypasses the service and posts a bare request for the Order source straight to
            // the provider. The response body is read as XML.
            var body = HttpRequestHelper.PostSync(MarsAppEnvironment.DataProviderPath, new ReportDataRequest { DataSourceName = "Order", Parameters = parameters });
            Assert.Equal(4, XDocument.Load(body).Root.Elements("Order").Count());
        }
    }
}
