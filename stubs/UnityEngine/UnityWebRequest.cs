// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP through HttpClient, completed on the main thread in an EngineLoop step.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal void Finish()
        {
            SetDone();
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        static readonly ConcurrentQueue<Action> s_Finished = new ConcurrentQueue<Action>();
        static bool s_Hooked;

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        CancellationTokenSource m_Cancel;
        UnityWebRequestAsyncOperation m_Op;
        volatile bool m_Disposed;
        readonly string m_Url, m_Method;

        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            m_Url = url;
            m_Method = method;
        }

        public void SetRequestHeader(string name, string value)
        {
            // Takes any name as given, whereas Unity throws ArgumentException for a null or empty
            // header name.
            m_Headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Op != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent");
            }
            if (!s_Hooked)
            {
                s_Hooked = true;
                EngineLoop.Ticked += Tick;
            }
            m_Op = new UnityWebRequestAsyncOperation();
            m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(m_Method), m_Url);
            if (uploadHandler != null && uploadHandler.data != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.data);
            }
            foreach (KeyValuePair<string, string> h in m_Headers)
            {
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value))
                {
                    msg.Content ??= new ByteArrayContent(new byte[0]);
                    msg.Content.Headers.Remove(h.Key);
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            if (msg.Content != null && msg.Content.Headers.ContentType == null)
            {
                msg.Content.Headers.TryAddWithoutValidation("Content-Type", "application/octet-stream");
            }
            CancellationToken token = m_Cancel.Token;
            Task.Run(async () =>
            {
                long code = 0;
                byte[] body = null;
                string err = null;
                try
                {
                    using (HttpResponseMessage resp = await s_Client.SendAsync(msg, token))
                    {
                        code = (long)resp.StatusCode;
                        body = await resp.Content.ReadAsByteArrayAsync(token);
                        if (code >= 400)
                        {
                            err = "HTTP/1.1 " + code + " " + resp.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    err = m_Disposed ? "Request aborted" : "Request timeout";
                }
                catch (Exception e)
                {
                    err = e.InnerException is SocketException se && se.SocketErrorCode == SocketError.HostNotFound
                        ? "Cannot resolve destination host" : "Cannot connect to destination host";
                }
                s_Finished.Enqueue(() => Finish(code, body, err));
            });
            return m_Op;
        }

        void Finish(long code, byte[] body, string err)
        {
            if (downloadHandler != null && body != null)
            {
                downloadHandler.data = body;
            }
            error = err;
            result = err == null ? Result.Success : code >= 400 ? Result.ProtocolError : Result.ConnectionError;
            m_Op.Finish();
        }

        static void Tick(float dt)
        {
            while (s_Finished.TryDequeue(out Action a))
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                }
            }
        }

        /// <summary>
        /// Only flags the request and cancels it while it is in flight; Unity's Dispose also
        /// disposes the attached upload and download handlers by default.
        /// </summary>
        public void Dispose()
        {
            m_Disposed = true;
            if (m_Op != null && !m_Op.isDone)
            {
                m_Cancel.Cancel();
            }
        }
    }
}
