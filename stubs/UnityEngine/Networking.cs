// Stand-in for UnityEngine.Networking and WWW (not Unity's code): real HTTP through HttpClient,
// which honours the standard http_proxy setting. The response arrives on a worker thread; its
// bytes are handed to the download handler on the frame loop, as the engine does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, string data) { sectionName = name; sectionData = Encoding.UTF8.GetBytes(data ?? ""); }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName => null;
        public string contentType => "text/plain; charset=utf-8";
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public void Dispose() { }
    }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public class DownloadHandler : IDisposable
    {
        public bool isDone { get; internal set; }
        public byte[] data => GetData();
        public string text => GetText();
        protected virtual byte[] GetData() => null;
        protected virtual string GetText() { var d = GetData(); return d == null ? null : Encoding.UTF8.GetString(d); }
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void ReceiveContentLength(int contentLength) { }
        protected virtual void CompleteContent() { }
        protected virtual float GetProgress() => 0;
        internal bool Receive(byte[] d, int n) => ReceiveData(d, n);
        internal void Length(int n) => ReceiveContentLength(n);
        internal void Complete() { isDone = true; CompleteContent(); }
        public virtual void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        readonly System.IO.MemoryStream buffer = new System.IO.MemoryStream();
        protected override bool ReceiveData(byte[] d, int n) { buffer.Write(d, 0, n); return true; }
        protected override byte[] GetData() => buffer.ToArray();
    }

    public class DownloadHandlerScript : DownloadHandler
    {
        /// <summary>
        /// The preallocated buffer is ignored here, and bytes reach ReceiveData as a fresh array
        /// per chunk; Unity's DownloadHandlerScript instead reuses that buffer for each chunk it
        /// hands over.
        /// </summary>
        public DownloadHandlerScript(byte[] preallocatedBuffer) { }
    }

    /// <summary>
    /// Only buffers the raw bytes and decodes nothing; Unity's DownloadHandlerTexture decodes the
    /// download into a Texture2D, which this stub does not offer.
    /// </summary>
    public class DownloadHandlerTexture : DownloadHandlerBuffer
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly ConcurrentQueue<(byte[] data, int n)> chunks = new ConcurrentQueue<(byte[], int)>();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        HttpContent content;
        volatile bool responseDone;
        volatile string failure;
        int contentLength = -1;
        UnityWebRequestAsyncOperation op;

        public string url, method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        /// <summary>
        /// chunkedTransfer is never read by this stub, so setting it changes nothing in how the
        /// request is sent, unlike Unity, where it controls chunked transfer encoding of the
        /// upload.
        /// </summary>
        public bool chunkedTransfer, disposeDownloadHandlerOnDispose = true;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public ulong downloadedBytes { get; private set; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler d, UploadHandler u) : this(url, method) { downloadHandler = d; uploadHandler = u; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string url, List<IMultipartFormSection> form)
        {
            var r = new UnityWebRequest(url, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            var m = new MultipartFormDataContent();
            foreach (var s in form)
            {
                var part = new ByteArrayContent(s.sectionData);
                part.Headers.TryAddWithoutValidation("Content-Type", s.contentType);
                if (s.fileName != null) m.Add(part, s.sectionName, s.fileName); else m.Add(part, s.sectionName);
            }
            r.content = m;
            return r;
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            var msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
            if (uploadHandler != null) content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
            if (content != null)
            {
                foreach (var h in headers.Where(h => h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)))
                { content.Headers.Remove(h.Key); content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                msg.Content = content;
            }
            foreach (var h in headers.Where(h => !h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)))
                msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Interlocked.Increment(ref Loop.pendingIO);
            if (!url.StartsWith("http")) Task.Run(() => ReadFile(url.StartsWith("file://") ? url.Substring(7) : url));
            else if (Application.NetworkOff) { failure = "Cannot resolve destination host"; responseDone = true; }
            else Task.Run(() => Fetch(msg));
            Loop.LateTick += Pump;
            return op;
        }

        async Task Fetch(HttpRequestMessage msg)
        {
            try
            {
                using (var resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    responseCode = (long)resp.StatusCode;
                    contentLength = (int)(resp.Content.Headers.ContentLength ?? -1);
                    var stream = await resp.Content.ReadAsStreamAsync(cancel.Token);
                    var buf = new byte[65536];
                    int n;
                    while ((n = await stream.ReadAsync(buf, 0, buf.Length, cancel.Token)) > 0)
                        chunks.Enqueue((buf.Take(n).ToArray(), n));
                    if (responseCode >= 400) failure = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) { failure = cancel.IsCancellationRequested ? "Request aborted" : e.Message; }
            responseDone = true;
        }

        void ReadFile(string path)
        {
            try { var d = System.IO.File.ReadAllBytes(path); responseCode = 200; contentLength = d.Length; chunks.Enqueue((d, d.Length)); }
            catch (Exception e) { failure = e.Message; }
            responseDone = true;
        }

        /// <summary>On the frame loop: hands the arrived bytes to the download handler, then completes.</summary>
        void Pump()
        {
            if (isDone) return;
            if (Application.NetworkOff && !responseDone) cancel.Cancel();
            if (contentLength >= 0 && downloadedBytes == 0 && chunks.Count > 0) downloadHandler?.Length(contentLength);
            bool done = responseDone, got = false;
            while (chunks.TryDequeue(out var c))
            {
                downloadedBytes += (ulong)c.n;
                // A handler's exception is logged, as the engine does, and stops no other request.
                try { downloadHandler?.Receive(c.data, c.n); } catch (Exception e) { Debug.LogException(e); }
                got = true;
            }
            // As in the engine, the request is seen done on a frame after its last bytes arrived.
            if (!done || got) return;
            error = failure;
            Finish();
            downloadHandler?.Complete();
            op.Finish();
        }

        void Finish()
        {
            if (isDone) return;
            isDone = true;
            Loop.LateTick -= Pump;
            Interlocked.Decrement(ref Loop.pendingIO);
        }

        public void Dispose()
        {
            if (!isDone) { cancel.Cancel(); Finish(); }
            // Only the download handler is disposed here; Unity also disposes the upload handler
            // by default, which this stub never does.
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string url) => new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
    }
}

namespace UnityEngine
{
    /// <summary>The old WWW: a GET whose completion a coroutine waits for.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest request;
        public WWW(string url)
        {
            this.url = url;
            request = Networking.UnityWebRequest.Get(url);
            request.SendWebRequest();
        }
        public string url { get; }
        public bool isDone => request.isDone;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? request.error : null;
        public string text => isDone && request.error == null ? request.downloadHandler.text : "";
        public void Dispose() => request.Dispose();
    }
}
