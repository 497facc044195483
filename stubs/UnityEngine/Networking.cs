// Stand-in for the Unity engine (UnityEngine, UnityEngine.Networking): WWW, WWWForm, UnityWebRequest, DownloadHandlerBuffer. Real HTTP through one static HttpClient; the loop's time is simulated, so a request waits for its reply and is done when the coroutine next looks.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// WWWForm turns its fields into a URL-encoded body. WWW and UnityWebRequest pass the method,
    /// URL, body and a copy of their headers to WebReply.Send, which logs the call and turns any
    /// exception into netError text. They then copy its status code, body and error text into their
    /// own properties.
    /// </summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                    sb.Append(sb.Length == 0 ? "" : "&").Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    // What a finished request gives back: code 0 with netError set when no reply came.
    internal sealed class WebReply
    {
        public long code;
        public string reason;
        public byte[] body = new byte[0];
        public string netError;

        static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All });

        public static Task<WebReply> Send(string method, string url, byte[] body, Dictionary<string, string> headers)
        {
            Engine.Log("[http] " + method + " " + url);
            return Task.Run(async () =>
            {
                var reply = new WebReply();
                try
                {
                    var request = new HttpRequestMessage(new HttpMethod(method), url);
                    if (body != null) request.Content = new ByteArrayContent(body);
                    foreach (var h in headers)
                    {
                        if (string.Equals(h.Key, "Accept-Encoding", StringComparison.OrdinalIgnoreCase)) continue; // the handler asks for and undoes compression itself
                        if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) { if (request.Content != null) { request.Content.Headers.Remove(h.Key); request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); } }
                        else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (var response = await Client.SendAsync(request))
                    {
                        reply.code = (long)response.StatusCode;
                        reply.reason = response.ReasonPhrase;
                        reply.body = await response.Content.ReadAsByteArrayAsync();
                    }
                }
                catch (HttpRequestException) { reply.netError = "Cannot connect to destination host"; }
                catch (TaskCanceledException) { reply.netError = "Request timeout"; }
                catch (Exception e) { reply.netError = e.Message; }
                return reply;
            });
        }
    }

    public class WWW : CustomYieldInstruction
    {
        volatile bool done;

        public WWW(string url, WWWForm form = null) : this(url, form?.data, new Dictionary<string, string>()) { }

        /// <summary>
        /// Unlike Unity's WWW constructor, which returns at once, this one blocks until the reply
        /// arrives, so isDone is already true when it returns.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var h = new Dictionary<string, string>(headers ?? new Dictionary<string, string>());
            if (postData != null && !h.ContainsKey("Content-Type")) h["Content-Type"] = "application/x-www-form-urlencoded";
            WebReply.Send(postData == null ? "GET" : "POST", url, postData, h).ContinueWith(t =>
            {
                var r = t.Result;
                bytes = r.body;
                error = r.netError ?? (r.code >= 400 ? r.code + " " + r.reason : null);
                Thread.MemoryBarrier();
                done = true;
            }).Wait();
        }

        byte[] bytes = new byte[0];
        public string text => done ? Encoding.UTF8.GetString(bytes) : "";
        public string error { get; private set; }
        public bool isDone => done;
        public override bool keepWaiting => !done;
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] data;
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly string url, method;
        byte[] uploadData;

        UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), uploadData = formData.data };
            request.headers["Content-Type"] = "application/x-www-form-urlencoded";
            return request;
        }

        public DownloadHandler downloadHandler { get; set; }
        /// <summary>
        /// Stored but never read here, so it changes nothing, whereas Unity uses it to choose
        /// chunked transfer encoding for the upload.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        /// <summary>
        /// Blocks until the reply arrives, unlike Unity's SendWebRequest, which returns at once;
        /// the operation handed back is already done.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            var handler = downloadHandler;
            WebReply.Send(method, url, uploadData, new Dictionary<string, string>(headers)).ContinueWith(t =>
            {
                var r = t.Result;
                responseCode = r.code;
                isNetworkError = r.netError != null;
                error = r.netError ?? (r.code >= 400 ? "HTTP/1.1 " + r.code + " " + r.reason : null);
                if (handler != null) handler.data = r.body;
                op.progress = 1f;
                Thread.MemoryBarrier();
                op.isDone = true;
            }).Wait();
            return op;
        }

        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        /// <summary>
        /// Only drops the upload data and the handler reference, whereas Unity's Dispose also
        /// releases the request's native resources.
        /// </summary>
        public void Dispose() { uploadData = null; downloadHandler = null; }
    }
}
