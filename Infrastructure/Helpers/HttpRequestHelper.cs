/*
 * Sends HTTP GET and POST requests, XML-serializing request bodies and XML-deserializing responses
 * into the requested type. Each response is copied into a MemoryStream that is rewound to the
 * start. A copy of its bytes is written in the background to a per-day folder under HttpLogs in
 * the application base directory. Get<T> and Post<T> call the stream-returning overloads, then
 * ResolveResult, then close the stream. PostSync performs the same POST synchronously and hands
 * the open stream to its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

namespace ZalviMex.Infrastructure.Helpers
{
    public static class HttpRequestHelper
    {
        /// <summary>
        /// Recomputed on every access; response files go beneath it in Responses and a folder named
        /// for the day.
        /// </summary>
        private static String LOG_DIRECTORY { get { return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HttpLogs"); } }

        public static async Task<T> Get<T>(String url) where T : class, new()
        {
            var ms = await Get(url).ConfigureAwait(false);
            T result = ResolveResult<T>(ms);
            ms.Close();
            return result;
        }

        public static async Task<T> Post<T>(string url, object body) where T : class, new()
        {
            var ms = await Post(url, body).ConfigureAwait(false);
            T result = ResolveResult<T>(ms);
            ms.Close();
            return result;
        }

        public static MemoryStream PostSync(string url, object body)
        {
            // The body was already written inside CreatePostRequest; GetResponse blocks until the
            // server answers or the one-hour timeout runs out.
            var response = CreatePostRequest(url, body).GetResponse();
            MemoryStream result = new MemoryStream();
            using(Stream sr = response.GetResponseStream())
            {
                sr.CopyTo(result);
            }
            // Rewound so the caller reads from the first byte; the logger uses ToArray, which
            // ignores the position.
            result.Seek(0, SeekOrigin.Begin);
            // Not awaited, so the method returns before the log file is written, and logging
            // failures are caught inside LogResponseAsync.
            LogResponseAsync(url, result);
            return result;
        }

        public static async Task<MemoryStream> Post(string url, object body)
        {
            Stream sr = null;
            MemoryStream result;
            try
            {
                // HttpWebRequest raises WebException for error statuses, so no stream is opened
                // and the finally has nothing to close.
                var response = await CreatePostRequest(url, body).GetResponseAsync().ConfigureAwait(false);
                result = new MemoryStream();
                sr = response.GetResponseStream();

                await sr.CopyToAsync(result);
                result.Seek(0, SeekOrigin.Begin);
                LogResponseAsync(url, result);
            }
            finally
            {
                // sr stays null when the request fails before a response arrives, so only an
                // opened stream is closed.
                if (sr != null)
                {
                    sr.Close();
                }
            }

            return result;
        }

        public static async Task<MemoryStream> Get(String url)
        {
            Stream sr = null;
            MemoryStream result;
            try
            {
                var response = await CreateGetRequest(url).GetResponseAsync().ConfigureAwait(false);
                result = new MemoryStream();
                sr = response.GetResponseStream();

                await sr.CopyToAsync(result);
                result.Seek(0, SeekOrigin.Begin);
                LogResponseAsync(url, result);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return result;
        }

        private static T ResolveResult<T>(Stream s) where T : class, new()
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            // DTD processing is prohibited and no resolver is set, so a response carrying a
            // DOCTYPE throws instead of loading external entities.
            using (XmlReader reader = XmlReader.Create(s, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return ser.Deserialize(reader) as T;
            }
        }

        private static WebRequest CreatePostRequest(string url, object body)
        {
            // A null body becomes an empty array, so the POST goes out with Content-Length 0.
            var data = SerializeParameter(body) ?? new byte[0];
            var req = WebRequest.Create(url) as HttpWebRequest;
            req.Headers.Add(HttpRequestHeader.ContentEncoding, "utf-8");
            req.Method = "POST";
            req.ContentType = "text/xml";
            req.ContentLength = data.Length;
            // Both timeouts are in milliseconds: 3600 × 1000 = 3,600,000, one hour.
            req.ReadWriteTimeout = 3600 * 1000;
            req.Timeout = 3600 * 1000;
            // Writing here sends the body before the caller asks for the response, and
            // ContentLength must equal data.Length exactly.
            using (Stream reqStream = req.GetRequestStream())
            {
                reqStream.Write(data, 0, data.Length);
            }
            return req;
        }

        private static WebRequest CreateGetRequest(string url)
        {
            // Unlike the POST path, no timeouts are set, so HttpWebRequest defaults apply.
            var wr = WebRequest.Create(url) as HttpWebRequest;
            wr.Headers.Add(HttpRequestHeader.ContentEncoding, "utf-8");
            wr.Method = "GET";
            return wr;
        }

        private static byte[] SerializeParameter(object body)
        {
            byte[] result = null;
            if (body != null)
            {
                MemoryStream ms = new MemoryStream();
                // The runtime type of body is used, so a derived object is written with its own
                // members.
                XmlSerializer ser = new XmlSerializer(body.GetType());
                ser.Serialize(ms, body);
                ms.Seek(0, SeekOrigin.Begin);
                result = new byte[ms.Length];
                // One Read fills the array because MemoryStream returns every remaining byte up to
                // the requested count.
                ms.Read(result, 0, result.Length);
            }
            return result;
        }

        /// <summary>
        /// Copies the response bytes into a text file on a long-running task; callers do not await
        /// it.
        /// </summary>
        private static async Task LogResponseAsync(string url, MemoryStream response)
        {
            async Task DoLog()
            {
                var logdir = System.IO.Path.Combine(LOG_DIRECTORY, "Responses", DateTime.Today.ToString("yyyyMMdd"));
                // Creates the day's folder on first use.
                if (!Directory.Exists(logdir))
                {
                    Directory.CreateDirectory(logdir);
                }
                var reqstr = url.Replace("http://", string.Empty).Replace("https://", String.Empty);
                reqstr = reqstr.Substring(reqstr.IndexOf('/') + 1);
                reqstr = string.Format("[{0}]{1}", DateTime.Now.Ticks, reqstr.Replace("?", ".").Replace("/", "."));
                // The example becomes {ticks}[{ticks}]api.items.id=5.txt, the two tick values
                // being read separately.
                var filename = System.IO.Path.Combine(logdir, string.Format("{0}{1}.txt", DateTime.Now.Ticks, reqstr));

                // ToArray copies the whole buffer regardless of position, so a caller reading the
                // stream at the same time does not change what is logged.
                var responsedata = response.ToArray();
                // FileMode.Create overwrites an existing file with the same name.
                using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
                {
                    await fs.WriteAsync(responsedata, 0, responsedata.Length);
                }
            }

            try
            {
                // LongRunning keeps file writes off the regular thread-pool workers.
                // Unwrap waits for DoLog's own task too, so a failed write reaches the catch below.
                await Task.Factory.StartNew(DoLog, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default).Unwrap();
            }
            catch (Exception ex)
            {
                // The exception is recorded on the CacheExceptions logger and not rethrown.
                Common.Logging.LogManager.GetLogger("CacheExceptions").Error(ex.Message, ex);
            }
        }
    }
}
