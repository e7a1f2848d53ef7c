// Stand-in for Unity's UnityEngine.Networking: UnityWebRequest really sends HTTP with HttpClient on a background task; download/upload handlers and texture requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        CancellationTokenSource cancel;
        UnityWebRequestAsyncOperation operation;
        bool done;
        volatile bool aborted;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone => done;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] body = Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? ""));
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = "application/x-www-form-urlencoded" });
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
            => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(WWWForm.Encode(formFields)) { contentType = "application/x-www-form-urlencoded" });

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out string v) ? v : null;
        public string GetResponseHeader(string name) => responseHeaders.TryGetValue(name, out string v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            operation = new UnityWebRequestAsyncOperation(this);
            int generation = StandIn.Engine.DataGeneration;
            HttpRequestMessage message;
            try { message = BuildMessage(); }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is FormatException)
            {
                StandIn.Engine.PostCompletion(generation, () => Finish(Result.ConnectionError, "Cannot resolve destination host", 0, null, null));
                return operation;
            }
            cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            CancellationToken token = cancel.Token;
            StandIn.Engine.RequestStarted();
            Task.Run(async () =>
            {
                Action finish = await Run(message, token).ConfigureAwait(false);
                StandIn.Engine.PostCompletion(generation, finish);
                StandIn.Engine.RequestEnded();
            });
            return operation;
        }

        public void Abort()
        {
            aborted = true;
            cancel?.Cancel();
        }

        public void Dispose()
        {
            if (!done) Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }

        // Host names sent elsewhere ("host" -> "address[:port]"): from STANDIN_HOSTS ("host=address:port;...") and StandIn.GameServer.Start.
        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> HostMap = new System.Collections.Concurrent.ConcurrentDictionary<string, string>(
            (Environment.GetEnvironmentVariable("STANDIN_HOSTS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(e => e.Split('=', 2, StringSplitOptions.TrimEntries)).Where(p => p.Length == 2 && p[0].Length > 0 && p[1].Length > 0)
                .GroupBy(p => p[0], StringComparer.OrdinalIgnoreCase).Select(g => new KeyValuePair<string, string>(g.Key, g.Last()[1])),
            StringComparer.OrdinalIgnoreCase);

        // Unity sends a URL without a scheme over http; a mapped host name is replaced by its address (and port).
        internal static Uri Resolve(string url)
        {
            var uri = new Uri(url.Contains("://") ? url : "http://" + url);
            if (!HostMap.TryGetValue(uri.Host, out string target)) return uri;
            var b = new UriBuilder(uri);
            int colon = target.LastIndexOf(':');
            if (colon > 0 && target.IndexOf(':') == colon) { b.Host = target.Substring(0, colon); b.Port = int.Parse(target.Substring(colon + 1)); }
            else { b.Host = target; b.Port = -1; }
            return b.Uri;
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), Resolve(url));
            if (uploadHandler != null && uploadHandler.data != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                string type = GetRequestHeader("Content-Type") ?? uploadHandler.contentType;
                if (type != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            foreach (var h in requestHeaders)
                if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && !message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            return message;
        }

        // Runs on a background thread; returns what the main thread applies when the frame ends.
        async Task<Action> Run(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                using HttpResponseMessage response = await client.SendAsync(message, token).ConfigureAwait(false);
                byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                long code = (long)response.StatusCode;
                if (code >= 400) return () => Finish(Result.ProtocolError, "HTTP/1.1 " + code + " " + response.ReasonPhrase, code, headers, body);
                return () => Finish(Result.Success, null, code, headers, body);
            }
            catch (OperationCanceledException)
            {
                return () => Finish(Result.ConnectionError, aborted ? "Request aborted" : "Request timeout", 0, null, null);
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException)
            {
                HttpRequestError kind = (e as HttpRequestException)?.HttpRequestError ?? HttpRequestError.Unknown;
                string msg = kind == HttpRequestError.NameResolutionError ? "Cannot resolve destination host"
                    : kind == HttpRequestError.ConnectionError ? "Cannot connect to destination host" : e.Message;
                return () => Finish(Result.ConnectionError, msg, 0, null, null);
            }
            finally { message.Dispose(); }
        }

        void Finish(Result r, string err, long code, Dictionary<string, string> headers, byte[] body)
        {
            responseCode = code;
            if (headers != null) responseHeaders = headers;
            if (body != null) downloadHandler?.Receive(body);
            error = err;
            result = r;
            done = true;
            operation.Complete();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] received;
        public bool isDone => received != null;
        public byte[] data => received;
        public string text => received == null ? "" : DecodeText(received);
        internal virtual void Receive(byte[] bytes) => received = bytes;
        internal static string DecodeText(byte[] bytes)
        {
            using var reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true);
            return reader.ReadToEnd();
        }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D cached;
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture
        {
            get
            {
                if (cached != null || data == null || data.Length == 0) return cached;
                cached = new Texture2D(2, 2);
                cached.LoadImage(data);
                return cached;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (!(www.downloadHandler is DownloadHandlerTexture handler)) throw new ArgumentException("The UnityWebRequest has no DownloadHandlerTexture.");
            return handler.texture;
        }
    }

    public class UploadHandler : IDisposable
    {
        protected byte[] payload;
        public byte[] data => payload;
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
    }
}
