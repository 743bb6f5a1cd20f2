// Stand-in for the engine's UnityWebRequest: sends the request with .NET's HttpClient in the
// background; isDone turns true when the answer (or the failure) is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public abstract class UploadHandler : IDisposable
    {
        internal byte[] m_data;

        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_data = data;
        }
    }

    public abstract class DownloadHandler : IDisposable
    {
        internal byte[] m_data;

        public string text => m_data == null ? null : System.Text.Encoding.UTF8.GetString(m_data);

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient();

        readonly string m_url;
        readonly string m_method;
        readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();
        readonly UploadHandler m_upload;
        Task m_task;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            m_url = url;
            m_method = method;
            this.downloadHandler = downloadHandler;
            m_upload = uploadHandler;
        }

        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// A status of 400 or above leaves error null here, while Unity fills error for such
        /// responses too, so test isHttpError or responseCode.
        /// </summary>
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => m_task != null && m_task.IsCompleted;
        public bool isHttpError => responseCode >= 400;

        public void SetRequestHeader(string name, string value)
        {
            m_requestHeaders[name] = value;
        }

        public string GetResponseHeader(string name)
        {
            if (!isDone)
                return null;
            foreach (KeyValuePair<string, string> kv in m_responseHeaders)
                if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase))
                    return kv.Value;
            return null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            m_task = Task.Run(Send);
            m_task.ContinueWith(_ => StandInPlayer.Post(op.Finish));
            return op;
        }

        async Task Send()
        {
            try
            {
                using (HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(m_method), m_url))
                {
                    if (m_upload != null)
                    {
                        msg.Content = new ByteArrayContent(m_upload.m_data ?? new byte[0]);
                        if (m_upload.contentType != null)
                            msg.Content.Headers.TryAddWithoutValidation("Content-Type", m_upload.contentType);
                    }
                    // A Content-Type set through SetRequestHeader is dropped here, because
                    // HttpRequestHeaders refuses content headers and TryAddWithoutValidation then
                    // returns false, whereas Unity sends it.
                    foreach (KeyValuePair<string, string> kv in m_requestHeaders)
                        msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                    using (System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource())
                    {
                        if (timeout > 0)
                            cts.CancelAfter(TimeSpan.FromSeconds(timeout));
                        using (HttpResponseMessage rsp = await s_client.SendAsync(msg, cts.Token))
                        {
                            Dictionary<string, string> headers = new Dictionary<string, string>();
                            foreach (KeyValuePair<string, IEnumerable<string>> h in rsp.Headers)
                                headers[h.Key] = string.Join(",", h.Value);
                            foreach (KeyValuePair<string, IEnumerable<string>> h in rsp.Content.Headers)
                                headers[h.Key] = string.Join(",", h.Value);
                            byte[] body = await rsp.Content.ReadAsByteArrayAsync();
                            if (downloadHandler != null)
                                downloadHandler.m_data = body;
                            m_responseHeaders = headers;
                            responseCode = (long)rsp.StatusCode;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                error = "Request timeout";
            }
            catch (Exception e)
            {
                error = e.InnerException?.Message ?? e.Message;
            }
        }

        /// <summary>
        /// Does nothing here, so a request still in flight runs on; Unity's Dispose aborts it and
        /// by default disposes its handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
