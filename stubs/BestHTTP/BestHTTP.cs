// Stands in for BestHTTP (HTTPRequest/HTTPResponse/HTTPRange): real requests on System.Net.Http, callbacks on the main thread via FrameLoop.Post.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch, Merge, Options }
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    /// <summary>An HTTP request; yielding it in a coroutine sends it if not yet sent and waits until its callback has run.</summary>
    public class HTTPRequest : IEnumerator
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler {
            UseCookies = false, AllowAutoRedirect = true, AutomaticDecompression = DecompressionMethods.All,
            ConnectCallback = ConnectAsync }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("standin.connect");

        sealed class ConnectTimeoutException : Exception { public ConnectTimeoutException(string m) : base(m) {} }

        static async ValueTask<Stream> ConnectAsync(SocketsHttpConnectionContext ctx, CancellationToken ct)
        {
            TimeSpan limit = ctx.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out var t) ? t : TimeSpan.FromSeconds(20);
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            cts.CancelAfter(limit);
            try { await socket.ConnectAsync(ctx.DnsEndPoint, cts.Token).ConfigureAwait(false); }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested)
            { socket.Dispose(); throw new ConnectTimeoutException("Connection to " + ctx.DnsEndPoint + " timed out"); }
            catch { socket.Dispose(); throw; }
            return new NetworkStream(socket, true);
        }

        readonly object gate = new object();
        CancellationTokenSource cts;
        bool sent, delivered, aborted;
        TimeSpan timeout = TimeSpan.FromSeconds(60);
        int rangeFrom = -1, rangeTo = -1;
        List<KeyValuePair<string, string>> fields;
        List<KeyValuePair<string, byte[]>> binaries;

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public bool IsKeepAlive { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public OnDownloadProgressDelegate OnProgress { get; set; }
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public object Tag { get; set; }
        public byte[] RawData { get; set; }
        /// <summary>
        /// This stub only adds a no-cache Cache-Control header. In BestHTTP, DisableCache turns off
        /// the library's own local response cache.
        /// </summary>
        public bool DisableCache { get; set; }
        /// <summary>
        /// Ignored in this stub: the shared client never stores or sends cookies, while BestHTTP
        /// keeps cookies by default.
        /// </summary>
        public bool IsCookiesEnabled { get; set; }
        /// <summary>
        /// UseStreaming and StreamFragmentSize are ignored in this stub. The whole body is
        /// buffered, the callback runs once with IsStreamingFinished true, and GetStreamedFragments
        /// returns that body as a single fragment. BestHTTP with streaming on hands the body over
        /// in fragments of about StreamFragmentSize bytes, across several callbacks.
        /// </summary>
        public bool UseStreaming { get; set; }
        public int StreamFragmentSize { get; set; } = 4096;
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        /// <summary>Whole-request limit; may be set after Send (the running request picks it up).</summary>
        public TimeSpan Timeout
        {
            get => timeout;
            set { timeout = value; lock (gate) { try { cts?.CancelAfter(value); } catch (ObjectDisposedException) {} } }
        }

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, true, null) {}
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, true, callback) {}
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback) : this(uri, methodType, true, callback) {}
        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, OnRequestFinishedDelegate callback)
        {
            Uri = uri; MethodType = methodType; IsKeepAlive = isKeepAlive; Callback = callback; State = HTTPRequestStates.Initial;
        }

        public void AddField(string fieldName, string value) => (fields ??= new List<KeyValuePair<string, string>>()).Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddBinaryData(string fieldName, byte[] content) => (binaries ??= new List<KeyValuePair<string, byte[]>>()).Add(new KeyValuePair<string, byte[]>(fieldName, content));
        public void SetRangeHeader(int firstBytePos, int lastBytePos) { rangeFrom = firstBytePos; rangeTo = lastBytePos; }

        public HTTPRequest Send()
        {
            lock (gate)
            {
                if (sent) return this;
                sent = true;
                if (aborted) return this;
                cts = new CancellationTokenSource();
                cts.CancelAfter(timeout);
                State = HTTPRequestStates.Queued;
            }
            Task.Run(Run);
            return this;
        }

        public void Abort()
        {
            bool finishNow;
            lock (gate)
            {
                if (delivered || aborted || State >= HTTPRequestStates.Finished) return;
                aborted = true;
                finishNow = !sent;
                try { cts?.Cancel(); } catch (ObjectDisposedException) {}
            }
            if (finishNow) { sent = true; Finish(HTTPRequestStates.Aborted, null, new Exception("Request aborted")); }
        }

        HttpRequestMessage Build()
        {
            var method = MethodType switch {
                HTTPMethods.Get => HttpMethod.Get, HTTPMethods.Head => HttpMethod.Head, HTTPMethods.Post => HttpMethod.Post,
                HTTPMethods.Put => HttpMethod.Put, HTTPMethods.Delete => HttpMethod.Delete, HTTPMethods.Patch => HttpMethod.Patch,
                HTTPMethods.Options => HttpMethod.Options, _ => new HttpMethod("MERGE") };
            var msg = new HttpRequestMessage(method, Uri.Scheme == "http" || Uri.Scheme == "https" ? StandInHttp.Route(Uri) : Uri);
            msg.Options.Set(ConnectTimeoutKey, ConnectTimeout);
            if (!IsKeepAlive) msg.Headers.ConnectionClose = true;
            if (DisableCache) msg.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
            if (rangeFrom >= 0) msg.Headers.Range = new RangeHeaderValue(rangeFrom, rangeTo >= 0 ? rangeTo : (long?)null);
            if (binaries != null)
            {
                var mp = new MultipartFormDataContent();
                if (fields != null) foreach (var f in fields) mp.Add(new StringContent(f.Value ?? ""), f.Key);
                foreach (var b in binaries)
                {
                    var c = new ByteArrayContent(b.Value ?? Array.Empty<byte>());
                    c.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    mp.Add(c, b.Key, b.Key);
                }
                msg.Content = mp;
            }
            else if (fields != null) msg.Content = new FormUrlEncodedContent(fields);
            else if (RawData != null) msg.Content = new ByteArrayContent(RawData);
            return msg;
        }

        async Task Run()
        {
            HTTPResponse resp = null;
            CancellationToken ct;
            lock (gate) ct = cts.Token;
            try
            {
                State = HTTPRequestStates.Processing;
                using var msg = Build();
                using var r = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false);
                resp = new HTTPResponse((int)r.StatusCode, r.ReasonPhrase, r.Headers.Concat(r.Content.Headers));
                long total = r.Content.Headers.ContentLength ?? -1;
                var body = new MemoryStream();
                if (MethodType != HTTPMethods.Head)
                {
                    using var s = await r.Content.ReadAsStreamAsync(ct).ConfigureAwait(false);
                    var buf = new byte[81920];
                    int n;
                    while ((n = await s.ReadAsync(buf, 0, buf.Length, ct).ConfigureAwait(false)) > 0)
                    {
                        body.Write(buf, 0, n);
                        long got = body.Length, len = total >= 0 ? total : got;
                        HTTPResponse pr = resp;
                        FrameLoop.Post(() => { lock (gate) if (delivered) return; var p = OnProgress; if (p != null && Response == null) { Response = pr; } p?.Invoke(this, got, len); });
                    }
                }
                resp.Data = body.ToArray();
                resp.IsStreamingFinished = true;
                Finish(HTTPRequestStates.Finished, resp, null);
            }
            catch (Exception e)
            {
                bool wasAborted; lock (gate) wasAborted = aborted;
                if (wasAborted) Finish(HTTPRequestStates.Aborted, resp, new Exception("Request aborted", e));
                else if (Find<ConnectTimeoutException>(e) is Exception cte) Finish(HTTPRequestStates.ConnectionTimedOut, resp, cte);
                else if (e is OperationCanceledException && ct.IsCancellationRequested) Finish(HTTPRequestStates.TimedOut, resp, new TimeoutException("Request timed out after " + timeout, e));
                else Finish(HTTPRequestStates.Error, resp, e);
            }
        }

        static Exception Find<T>(Exception e) where T : Exception
        {
            for (; e != null; e = e.InnerException) if (e is T) return e;
            return null;
        }

        void Finish(HTTPRequestStates state, HTTPResponse resp, Exception ex)
        {
            lock (gate) { try { cts?.Dispose(); } catch {} cts = null; }
            FrameLoop.Post(() =>
            {
                lock (gate) { if (delivered) return; }
                State = state; Response = resp; Exception = ex;
                try { Callback?.Invoke(this, resp); }
                finally { lock (gate) delivered = true; }
            });
        }

        // IEnumerator: a coroutine waits on the request until it has ended and its callback ran.
        public object Current => null;
        public bool MoveNext()
        {
            if (!sent) Send();
            lock (gate) return !delivered;
        }
        public void Reset() {}
    }

    public class HTTPResponse
    {
        readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        string text;

        public HTTPResponse(int statusCode, string message, IEnumerable<KeyValuePair<string, IEnumerable<string>>> hdrs)
        {
            StatusCode = statusCode; Message = message ?? "";
            if (hdrs != null) foreach (var h in hdrs) { if (!headers.TryGetValue(h.Key, out var l)) headers[h.Key] = l = new List<string>(); l.AddRange(h.Value); }
        }

        public int StatusCode { get; }
        public string Message { get; }
        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;
        public byte[] Data { get; internal set; }
        public string DataAsText => Data == null ? "" : text ??= Encoding.UTF8.GetString(Data);
        public bool IsStreamingFinished { get; internal set; }
        public Dictionary<string, List<string>> Headers => headers;

        public List<string> GetHeaderValues(string name) => headers.TryGetValue(name, out var l) ? l : null;
        public string GetFirstHeaderValue(string name) => GetHeaderValues(name)?.FirstOrDefault();
        public bool HasHeaderWithValue(string headerName, string value) =>
            GetHeaderValues(headerName)?.Any(v => string.Equals(v?.Trim(), value, StringComparison.OrdinalIgnoreCase)) == true;
        public List<byte[]> GetStreamedFragments() => Data == null ? null : new List<byte[]> { Data };

        /// <summary>Parses Content-Range ("bytes a-b/total" or "bytes */total"); null when absent.</summary>
        public HTTPRange GetRange()
        {
            string v = GetFirstHeaderValue("content-range");
            if (v == null) return null;
            v = v.Trim();
            if (v.StartsWith("bytes", StringComparison.OrdinalIgnoreCase)) v = v.Substring(5).Trim();
            int slash = v.IndexOf('/');
            string span = slash < 0 ? v : v.Substring(0, slash), len = slash < 0 ? "*" : v.Substring(slash + 1);
            int total = int.TryParse(len, out var t) ? t : -1;
            int dash = span.IndexOf('-');
            if (span == "*" || dash < 0) return new HTTPRange(total);
            return int.TryParse(span.Substring(0, dash), out var a) && int.TryParse(span.Substring(dash + 1), out var b) ? new HTTPRange(a, b, total) : new HTTPRange(total);
        }
    }

    public sealed class HTTPRange
    {
        public int FirstBytePos { get; }
        public int LastBytePos { get; }
        public int ContentLength { get; }
        public bool IsValid { get; }
        internal HTTPRange(int contentLength) { FirstBytePos = LastBytePos = -1; ContentLength = contentLength; IsValid = false; }
        internal HTTPRange(int first, int last, int contentLength)
        {
            FirstBytePos = first; LastBytePos = last; ContentLength = contentLength;
            IsValid = first >= 0 && first <= last && (contentLength < 0 || last < contentLength);
        }
        public override string ToString() => FirstBytePos + "-" + LastBytePos + "/" + ContentLength;
    }
}

// src imports these two namespaces without using anything from them; a marker type makes each exist.
namespace BestHTTP.Extensions { public static class ExtensionsNamespace { } }
namespace BestHTTP.Decompression.Zlib { public static class ZlibNamespace { } }
