// Stand-in for UnityEngine.WWW (Unity engine): real reads over http(s) (through StandInHttp) and from disk; plus the HTTP routing setting.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // When a base is set (STANDIN_HTTP, or Base from a test), every http(s) request goes to that
    // base with the original path and query.
    public static class StandInHttp
    {
        static string baseOverride;

        // The test's setting wins over the environment variable; null goes back to the variable.
        public static string Base
        {
            get => baseOverride ?? Environment.GetEnvironmentVariable("STANDIN_HTTP");
            set => baseOverride = value;
        }

        public static Uri Route(Uri original)
        {
            string b = Base;
            if (original == null || string.IsNullOrEmpty(b) || !original.IsAbsoluteUri) return original;
            if (original.Scheme != Uri.UriSchemeHttp && original.Scheme != Uri.UriSchemeHttps) return original;
            return new Uri(b.TrimEnd('/') + original.PathAndQuery);
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool finished;
        volatile float loaded;
        byte[] data;
        string failure;
        string decoded;

        // The read runs in the background; its result is handed over on the main thread (FrameLoop.Post).
        public WWW(string url)
        {
            this.url = url;
            Task.Run(Load);
        }

        public string url { get; }
        public bool isDone => finished;
        public float progress => finished ? 1f : loaded;
        // null on success; the reason otherwise (an HTTP status of 400 and above counts as a failure).
        public string error => finished ? failure : null;
        public byte[] bytes => finished ? data ?? new byte[0] : new byte[0];

        public string text
        {
            get
            {
                if (!finished || data == null) return "";
                return decoded ?? (decoded = Encoding.UTF8.GetString(data).TrimStart('\uFEFF'));
            }
        }

        public override bool keepWaiting => !finished;

        public void Dispose() => cancel.Cancel();

        async Task Load()
        {
            byte[] result = null;
            string err = null;
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    var uri = StandInHttp.Route(new Uri(url));
                    using (var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        long? total = response.Content.Headers.ContentLength;
                        using (var stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                        using (var buffer = new MemoryStream())
                        {
                            var chunk = new byte[81920];
                            int n;
                            while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, cancel.Token)) > 0)
                            {
                                buffer.Write(chunk, 0, n);
                                if (total > 0) loaded = Math.Min(0.99f, (float)buffer.Length / total.Value);
                            }
                            result = buffer.ToArray();
                        }
                        if ((int)response.StatusCode >= 400) err = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                else
                {
                    string path = LocalPath(url);
                    if (File.Exists(path)) result = await File.ReadAllBytesAsync(path, cancel.Token);
                    else err = "Couldn't open file " + path;
                }
            }
            catch (OperationCanceledException) { err = "aborted"; }
            catch (Exception e) { err = e.Message; }
            FrameLoop.Post(() =>
            {
                data = result;
                failure = err;
                finished = true;
            });
        }

        // "file:///abs", "file:////abs" and bare paths all name a file on disk.
        static string LocalPath(string url)
        {
            string p = url;
            if (p.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                p = p.Substring("file://".Length);
                while (p.StartsWith("//")) p = p.Substring(1);
            }
            return p;
        }
    }
}

namespace UnityEngine.Networking
{
    // Only the namespace is imported by the project; nothing in it is used.
    public class UnityWebRequest { }
}
