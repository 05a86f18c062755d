// Stand-in for Unity's WWW, WWWForm and UnityWebRequest: real HTTP through HttpClient on a background task, seen by the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // One HTTP exchange; its result becomes visible when the loop promotes it at the start of a frame.
    internal sealed class HttpExchange
    {
        /// <summary>
        /// Every request here fails after 60 seconds. UnityWebRequest's default timeout of 0 means
        /// it waits without limit.
        /// </summary>
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(60) };

        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        public Task Task;
        public int Status;
        public string Reason, Failure;
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Action OnDone;

        public static HttpExchange Start(string method, string url, byte[] body, IDictionary<string, string> headers, Action onDone)
        {
            var x = new HttpExchange { OnDone = onDone };
            var headerCopy = headers?.ToList() ?? new List<KeyValuePair<string, string>>();
            x.Task = Task.Run(() => x.Run(method, url, body, headerCopy));
            WebRequests.Add(x);
            return x;
        }

        async Task Run(string method, string url, byte[] body, List<KeyValuePair<string, string>> headers)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    Body = File.ReadAllBytes(uri.LocalPath);
                    Status = 200;
                    Reason = "OK";
                    return;
                }
                using var request = new HttpRequestMessage(new HttpMethod(method), uri);
                if (body != null) request.Content = new ByteArrayContent(body);
                foreach (var h in headers)
                {
                    if (request.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                    if (request.Content == null) continue;
                    request.Content.Headers.Remove(h.Key);
                    request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var response = await s_Client.SendAsync(request, m_Cancel.Token);
                Status = (int)response.StatusCode;
                Reason = response.ReasonPhrase;
                Body = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                foreach (var h in response.Headers.Concat(response.Content.Headers)) Headers[h.Key] = string.Join(", ", h.Value);
            }
            catch (Exception e)
            {
                Failure = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        /// <summary>
        /// Any status outside 200 to 299 counts as an HTTP error here, including 1xx and 3xx. Unity
        /// treats only codes of 400 and up as errors.
        /// </summary>
        public bool HttpError => Failure == null && (Status < 200 || Status >= 300);
        public void Cancel() => m_Cancel.Cancel();
    }

    internal static class WebRequests
    {
        static readonly List<HttpExchange> s_Pending = new List<HttpExchange>();

        internal static int Count { get { lock (s_Pending) return s_Pending.Count; } }
        internal static void Add(HttpExchange x) { lock (s_Pending) s_Pending.Add(x); }
        internal static void Remove(HttpExchange x) { lock (s_Pending) s_Pending.Remove(x); }

        // Gives in-flight requests up to one frame of real time to finish when none has yet.
        internal static void WaitForAny(int milliseconds)
        {
            Task[] tasks;
            lock (s_Pending) tasks = s_Pending.Select(x => x.Task).ToArray();
            if (tasks.Length == 0 || tasks.Any(t => t.IsCompleted)) return;
            Task.WaitAny(tasks, milliseconds);
        }

        internal static void Promote()
        {
            HttpExchange[] done;
            lock (s_Pending)
            {
                done = s_Pending.Where(x => x.Task.IsCompleted).ToArray();
                foreach (var x in done) s_Pending.Remove(x);
            }
            foreach (var x in done) x.OnDone();
        }

        internal static void Reset()
        {
            lock (s_Pending)
            {
                foreach (var x in s_Pending) x.Cancel();
                s_Pending.Clear();
            }
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
        public bool isDone { get; internal set; }
        public void Dispose() => m_Data = null;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string contentType { get; set; }
        public void Dispose() => m_Data = null;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        HttpExchange m_Exchange;
        UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (var h in formData.headers) request.SetRequestHeader(h.Key, h.Value);
            request.uploadHandler.contentType = formData.headers["Content-Type"];
            return request;
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            var bytes = Encoding.UTF8.GetBytes(postData ?? "");
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(bytes));
            // The string is sent as plain UTF-8 bytes, whereas Unity URL-encodes post data before
            // sending it.
            request.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return request;
        }

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;
        public string GetResponseHeader(string name) => m_Exchange != null && m_Exchange.Headers.TryGetValue(name, out var v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the same operation. Unity throws an InvalidOperationException
            // because the request has already been sent.
            if (m_Operation != null) return m_Operation;
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            var headers = new Dictionary<string, string>(m_Headers);
            if (uploadHandler?.contentType != null && !headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                headers["Content-Type"] = uploadHandler.contentType;
            m_Exchange = HttpExchange.Start(method, url, uploadHandler?.data, headers, Finish);
            return m_Operation;
        }

        void Finish()
        {
            var x = m_Exchange;
            responseCode = x.Failure == null ? x.Status : 0;
            if (x.Failure != null) { result = Result.ConnectionError; error = x.Failure; }
            else if (x.HttpError) { result = Result.ProtocolError; error = $"HTTP/1.1 {x.Status} {x.Reason}"; }
            else result = Result.Success;
            if (downloadHandler != null) { downloadHandler.m_Data = x.Body; downloadHandler.isDone = true; }
            isDone = true;
            m_Operation.Complete();
        }

        public void Abort()
        {
            if (m_Exchange == null || isDone) return;
            m_Exchange.Cancel();
        }

        public void Dispose()
        {
            Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mimeType)> m_Fields = new List<(string, byte[], string, string)>();
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        readonly string m_Boundary = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8);
        bool m_HasBinary;

        public void AddField(string fieldName, string value) => m_Fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_HasBinary = true;
            m_Fields.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }

        // A fresh copy every time, as in Unity; its Content-Type follows the fields added so far.
        public Dictionary<string, string> headers
        {
            get
            {
                m_Headers["Content-Type"] = m_HasBinary ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return new Dictionary<string, string>(m_Headers);
            }
        }

        public byte[] data
        {
            get
            {
                if (!m_HasBinary)
                    return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => WebUtility.UrlEncode(f.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(f.data)))));
                var ms = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in m_Fields)
                {
                    Write("--" + m_Boundary + "\r\n");
                    if (f.fileName == null)
                        Write("Content-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.name + "\"\r\n\r\n");
                    else
                        Write("Content-Type: " + f.mimeType + "\r\nContent-disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    Write("\r\n");
                }
                Write("--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    // GET without post data, POST with it; without a Content-Type header post data goes as a url-encoded form.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpExchange m_Exchange;
        bool m_Done;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var sent = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
            if (postData != null && !sent.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                sent["Content-Type"] = "application/x-www-form-urlencoded";
            m_Exchange = HttpExchange.Start(postData != null ? "POST" : "GET", url, postData, sent, () => m_Done = true);
        }

        public string url { get; }
        public bool isDone => m_Done;
        /// <summary>
        /// Jumps from 0 to 1 on completion with no values in between. Unity reports partial
        /// progress during the download.
        /// </summary>
        public float progress => m_Done ? 1f : 0f;
        public override bool keepWaiting => !m_Done;
        public byte[] bytes => m_Done ? m_Exchange.Body : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public int bytesDownloaded => bytes.Length;

        public string error
        {
            get
            {
                if (!m_Done) return null;
                if (m_Exchange.Failure != null) return m_Exchange.Failure;
                return m_Exchange.HttpError ? $"{m_Exchange.Status} {m_Exchange.Reason}" : null;
            }
        }

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var result = new Dictionary<string, string>();
                if (!m_Done || m_Exchange.Failure != null) return result;
                result["STATUS"] = $"HTTP/1.1 {m_Exchange.Status} {m_Exchange.Reason}";
                foreach (var h in m_Exchange.Headers) result[h.Key.ToUpperInvariant()] = h.Value;
                return result;
            }
        }

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        // Like Texture2D.LoadImage on the downloaded bytes; the texture is left as it was when they are no image.
        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(bytes);

        public void Dispose()
        {
            if (m_Done) return;
            m_Exchange.Cancel();
            WebRequests.Remove(m_Exchange);
        }
    }
}
