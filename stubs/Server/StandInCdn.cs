// Stand-in for the CDN: static files from a root folder, with HEAD and single byte ranges.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

internal static class StandInCdn
{
    static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        [".txt"] = "text/plain; charset=utf-8", [".json"] = "application/json; charset=utf-8",
        [".html"] = "text/html; charset=utf-8", [".png"] = "image/png", [".jpg"] = "image/jpeg",
    };

    /// <summary>
    /// GET or HEAD of a file under root. Doubled slashes in the path are ignored (the client joins
    /// base URLs that already end in "/" with "/"). A Range header "bytes=a-b", "bytes=a-" or
    /// "bytes=-n" gives 206 with Content-Range; a start at or past the end gives 416 with
    /// "Content-Range: bytes */length". Several ranges or a malformed header give the whole file.
    /// </summary>
    public static async Task Serve(HttpContext ctx, string root)
    {
        bool head = HttpMethods.IsHead(ctx.Request.Method);
        if (!head && !HttpMethods.IsGet(ctx.Request.Method)) { ctx.Response.StatusCode = 405; return; }

        string[] parts = (ctx.Request.Path.Value ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Any(p => p == ".." || p.Contains('\\'))) { ctx.Response.StatusCode = 404; return; }
        string full = Path.GetFullPath(Path.Combine(new[] { root }.Concat(parts).ToArray()));
        if (Directory.Exists(full)) full = Path.Combine(full, "index.html");
        if (!full.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar) || !File.Exists(full))
        {
            ctx.Response.StatusCode = 404;
            return;
        }

        FileInfo info = new FileInfo(full);
        long length = info.Length, start = 0, end = length - 1;
        ctx.Response.Headers["Accept-Ranges"] = "bytes";
        ctx.Response.Headers["Last-Modified"] = info.LastWriteTimeUtc.ToString("R");
        ctx.Response.ContentType = Types.TryGetValue(info.Extension, out string type) ? type : "application/octet-stream";

        string range = ctx.Request.Headers["Range"].ToString().Trim();
        if (TryParseRange(range, length, out long a, out long b, out bool satisfiable))
        {
            if (!satisfiable)
            {
                ctx.Response.StatusCode = 416;
                ctx.Response.Headers["Content-Range"] = "bytes */" + length;
                ctx.Response.ContentLength = 0;
                return;
            }
            start = a; end = b;
            ctx.Response.StatusCode = 206;
            ctx.Response.Headers["Content-Range"] = "bytes " + start + "-" + end + "/" + length;
        }
        long count = Math.Max(0, end - start + 1);
        ctx.Response.ContentLength = count;
        if (!head && count > 0) await ctx.Response.SendFileAsync(full, start, count);
    }

    /// <summary>False when there is no usable single range (serve the whole file).</summary>
    static bool TryParseRange(string header, long length, out long start, out long end, out bool satisfiable)
    {
        start = 0; end = length - 1; satisfiable = true;
        if (!header.StartsWith("bytes=", StringComparison.OrdinalIgnoreCase)) return false;
        string spec = header.Substring(6).Trim();
        if (spec.Contains(',')) return false;
        int dash = spec.IndexOf('-');
        if (dash < 0) return false;
        string first = spec.Substring(0, dash).Trim(), last = spec.Substring(dash + 1).Trim();
        if (first.Length == 0)
        {
            // Suffix range: the last n bytes.
            if (!long.TryParse(last, out long n) || n < 0) return false;
            if (n == 0 || length == 0) { satisfiable = false; return true; }
            start = Math.Max(0, length - n);
            return true;
        }
        if (!long.TryParse(first, out start) || start < 0) return false;
        if (last.Length > 0)
        {
            if (!long.TryParse(last, out long e) || e < start) return false;
            end = Math.Min(e, length - 1);
        }
        if (start >= length) satisfiable = false;
        return true;
    }
}
