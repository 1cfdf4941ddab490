// Stand-in for the production report data provider server (MarsAppEnvironment.DataProviderPath),
// which is not available: answers each posted report data request with rows of a data file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DataProvider
{
    /// <summary>
    /// 在 http://127.0.0.1:端口/ 上应答取数请求；数据文件是 DataSet 写出的 XML（行是以表名命名的元素，列是属性）
    /// </summary>
    public class DataProviderServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly string _dataFile;

        public DataProviderServer(int port, string dataFile)
        {
            _dataFile = dataFile;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        static void Main(string[] args)
        {
            using (new DataProviderServer(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine($"数据提供服务：http://127.0.0.1:{args[0]}/ ，数据文件 {args[1]}");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        /// <summary>
        /// Answers, inside the data file's root element, the rows of the requested table (of every
        /// table for a script) whose attributes equal each parameter that names one of them; any
        /// failure is answered with 500 and its message.
        /// </summary>
        void Answer(HttpListenerContext context)
        {
            string body;
            try
            {
                var request = (ReportDataRequest)new XmlSerializer(typeof(ReportDataRequest)).Deserialize(context.Request.InputStream);
                var root = XDocument.Load(_dataFile).Root;
                var rows = root.Elements().Where(r => (request.Script != null || r.Name.LocalName == request.DataSourceName)
                    && request.Parameters.All(p => r.Attribute(p.Name) == null || r.Attribute(p.Name).Value == p.Value));
                body = new XElement(root.Name, root.Attributes(), rows).ToString(SaveOptions.DisableFormatting);
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                body = ex.Message;
            }
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    /// <summary>
    /// ReportDataRetrieveService 发来的请求（与 ZalviMex 的 ReportDataRequest 同形）
    /// </summary>
    public class ReportDataRequest
    {
        public string DataSourceName { get; set; }

        public string FilterId { get; set; }

        public string Script { get; set; }

        public List<DataParameter> Parameters { get; set; }
    }

    public class DataParameter
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
