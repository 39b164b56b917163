// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: HttpClient and file:// reads off the loop thread, written for this game's scripts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET";

        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        readonly string url, method;
        HttpContent body;
        CancellationTokenSource cts;
        bool done;

        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        // Unity posts a form without binary data as application/x-www-form-urlencoded.
        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, "POST")
        {
            downloadHandler = new DownloadHandlerBuffer(),
            body = new FormUrlEncodedContent(form?.fields ?? new List<KeyValuePair<string, string>>())
        };

        // Host-facing: requests sent whose answer has not come in yet (tests wait for them in real time).
        public static int InFlight => Volatile.Read(ref inFlight);
        static int inFlight;

        /// <summary>
        /// Calling this again on the same request starts a second run with a new token source and
        /// counts it in InFlight again, whereas Unity throws InvalidOperationException once a
        /// request has been sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            cts = new CancellationTokenSource();
            if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            var token = cts.Token;
            Interlocked.Increment(ref inFlight);
            Task.Run(() => Run(token, op));
            return op;
        }

        async Task Run(CancellationToken token, UnityWebRequestAsyncOperation op)
        {
            Result res; string err = null;
            try
            {
                byte[] data;
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    data = await File.ReadAllBytesAsync(FilePath(url), token);
                }
                else
                {
                    using var req = new HttpRequestMessage(new HttpMethod(method), url) { Content = body };
                    using var resp = await client.SendAsync(req, token);
                    data = await resp.Content.ReadAsByteArrayAsync(token);
                    if ((int)resp.StatusCode >= 400) err = $"HTTP/{resp.Version.Major}.{resp.Version.Minor} {(int)resp.StatusCode} {resp.ReasonPhrase}";
                }
                downloadHandler?.Receive(data);
                res = err == null ? Result.Success : Result.ProtocolError;
            }
            catch (OperationCanceledException) { res = Result.ConnectionError; err = token.IsCancellationRequested && timeout > 0 ? "Request timeout" : "Request aborted"; }
            catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError) { res = Result.ConnectionError; err = "Cannot resolve destination host"; }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is UnauthorizedAccessException) { res = Result.ConnectionError; err = "Cannot connect to destination host"; }
            catch (Exception e) { res = Result.DataProcessingError; err = e.Message; }
            // The state changes on the loop thread, at a frame, as under Unity.
            Interlocked.Decrement(ref inFlight);
            Loop.Post(() => { error = err; result = res; done = true; op.Finish(); });
        }

        // file:///C:/x, file:///home/x and "file:///" + "/home/x" all name a local path.
        static string FilePath(string u)
        {
            string p = Uri.UnescapeDataString(u.Substring(5));
            while (p.StartsWith("//")) p = p.Substring(1);
            if (p.Length > 2 && p[0] == '/' && p[2] == ':') p = p.Substring(1);
            return p;
        }

        /// <summary>
        /// Only cancels a run still under way and leaves the download handler as it is, whereas
        /// Unity's Dispose also disposes the attached download handler unless
        /// disposeDownloadHandlerOnDispose was set to false.
        /// </summary>
        public void Dispose() { if (!done) cts?.Cancel(); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }
}
