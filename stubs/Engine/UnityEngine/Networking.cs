// Stand-in for Unity's web requests (UnityWebRequest, WWW, WWWForm): real HTTP to this machine through HttpClient,
// finished on the main thread by the frame loop. A downloaded image becomes a blank texture of the
// image's size.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes;
        public byte[] data { get { return bytes; } }
        public string text { get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); } }
        public bool isDone { get; internal set; }
    }
    public class DownloadHandlerBuffer : DownloadHandler { }
    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get { return Texture2D.FromImageBytes(bytes); } }
        public static Texture2D GetContent(UnityWebRequest www) { return Texture2D.FromImageBytes(www.downloadHandler.data); }
    }
    public class UploadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        static readonly List<UnityWebRequest> inFlight = new List<UnityWebRequest>();
        static bool hooked;

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        public string url;
        public string method = kHttpVerbGET;
        public DownloadHandler downloadHandler = new DownloadHandlerBuffer();
        public UploadHandler uploadHandler;
        /// <summary>
        /// Never read here: every request gets HttpClient's fixed 15-second limit instead, whereas
        /// in Unity this is the number of seconds before the request aborts, with 0 meaning no
        /// limit.
        /// </summary>
        public int timeout;
        HttpContent content;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Task<(long code, byte[] body, string error)> task;
        UnityWebRequestAsyncOperation op;

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public Result result { get; private set; } = Result.InProgress;
        /// <summary>
        /// Only 0 or 1 in this stub; Unity reports fractional progress while the body arrives.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : 0f; } }

        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET); }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, kHttpVerbPOST) { content = new FormUrlEncodedContent(formData == null ? new Dictionary<string, string>() : formData.fields) };
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            return new UnityWebRequest(uri, kHttpVerbPOST) { content = new FormUrlEncodedContent(formFields ?? new Dictionary<string, string>()) };
        }
        public static UnityWebRequest Post(string uri, string postData)
        {
            return new UnityWebRequest(uri, kHttpVerbPOST) { content = new StringContent(postData ?? "", Encoding.UTF8, "application/x-www-form-urlencoded") };
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (!hooked)
            {
                hooked = true;
                EnginePlayer.frameStartActions.Add(Poll);
                EnginePlayer.pendingWork.Add(() => inFlight.Count > 0);
            }
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            var message = new HttpRequestMessage(new HttpMethod(method), url) { Content = content };
            // HttpClient keeps headers such as Content-Type on the content, so
            // TryAddWithoutValidation on the request headers refuses them and they are dropped
            // without an error, while Unity sends them.
            foreach (var h in headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            task = Send(message);
            inFlight.Add(this);
            return op;
        }
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        static async Task<(long, byte[], string)> Send(HttpRequestMessage message)
        {
            // Only this machine is reachable here: a request elsewhere (e.g. a social network's
            // picture) fails as a device without that connection does, without leaving the machine.
            if (!message.RequestUri.IsLoopback) return (0, null, "Cannot resolve destination host");
            try
            {
                using var response = await client.SendAsync(message).ConfigureAwait(false);
                var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return ((long)response.StatusCode, body, response.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception ex)
            {
                return (0, null, ex.InnerException?.Message ?? ex.Message);
            }
        }

        /// <summary>Blocks the calling (main) thread until a request in flight finishes or the time runs out.</summary>
        public static void WaitForAny(int milliseconds)
        {
            var tasks = inFlight.Select(r => (Task)r.task).ToArray();
            if (tasks.Length > 0) Task.WaitAny(tasks, milliseconds);
        }

        static void Poll()
        {
            foreach (var r in inFlight.ToList())
            {
                if (!r.task.IsCompleted) continue;
                inFlight.Remove(r);
                var (code, body, err) = r.task.Result;
                r.responseCode = code;
                r.error = err;
                r.isNetworkError = code == 0;
                r.result = code == 0 ? Result.ConnectionError : err != null ? Result.ProtocolError : Result.Success;
                r.downloadHandler.bytes = body;
                r.downloadHandler.isDone = true;
                r.isDone = true;
                r.op.Complete();
            }
        }

        /// <summary>
        /// Here this only stops polling, so the request never completes and isDone stays false;
        /// Unity finishes an aborted request with an error.
        /// </summary>
        public void Abort() { inFlight.Remove(this); }
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() }; }
        /// <summary>
        /// nonReadable is ignored.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) { return GetTexture(uri); }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { fields[fieldName] = value ?? ""; }
        public void AddField(string fieldName, int i) { fields[fieldName] = i.ToString(); }
    }

    /// <summary>The older request API, yielded on until done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest request;
        public WWW(string url) { request = Networking.UnityWebRequest.Get(url); request.SendWebRequest(); }
        public WWW(string url, WWWForm form) { request = Networking.UnityWebRequest.Post(url, form); request.SendWebRequest(); }
        public override bool keepWaiting { get { return !request.isDone; } }
        public bool isDone { get { return request.isDone; } }
        public string url { get { return request.url; } }
        public string error { get { return request.error; } }
        public string text { get { return request.downloadHandler.text; } }
        public byte[] bytes { get { return request.downloadHandler.data; } }
        public Texture2D texture { get { return Texture2D.FromImageBytes(bytes); } }
        public void Dispose() { }
    }
}
