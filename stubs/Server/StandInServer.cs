// Stand-in for the portal API, the WeChat sign-in service and the CDN: start-up, shared state and helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

/// <summary>
/// One local web server that answers the portal (/api/...), the WeChat sign-in (/sns/...) and,
/// for every other path, serves files from the CDN root folder.
/// </summary>
public static class StandInServer
{
    /// <summary>Starts the server on url (port 0 picks a free port; read app.Urls). The caller stops it.</summary>
    public static WebApplication Start(string url, string dataDir = null, string cdnRoot = null)
    {
        return Start(url, dataDir, cdnRoot, null, false);
    }

    /// <summary>stateDir: where uploads, counters, logs and sign-in records are written (default: a new temp folder).</summary>
    public static WebApplication Start(string url, string dataDir, string cdnRoot, string stateDir, bool logRequests)
    {
        dataDir = Path.GetFullPath(dataDir ?? DefaultDataDir());
        cdnRoot = Path.GetFullPath(cdnRoot ?? Path.Combine(dataDir, "cdn"));
        bool tempState = stateDir == null;
        stateDir = Path.GetFullPath(stateDir ?? Path.Combine(Path.GetTempPath(), "standin-server-" + Guid.NewGuid().ToString("N")));
        Directory.CreateDirectory(stateDir);
        StandInState state = new StandInState(dataDir, cdnRoot, stateDir);

        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = new string[0],
            ApplicationName = typeof(StandInServer).Assembly.GetName().Name,
            ContentRootPath = dataDir,
        });
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        builder.Services.AddSingleton(state);
        WebApplication app = builder.Build();

        app.Use(async (ctx, next) =>
        {
            try { await next(); }
            catch (Exception e)
            {
                // A fault in the stand-in itself: reported on stderr and as a 500.
                Console.Error.WriteLine("stand-in server: " + ctx.Request.Path + ": " + e);
                if (!ctx.Response.HasStarted) ctx.Response.StatusCode = 500;
            }
            if (logRequests) Console.WriteLine(ctx.Request.Method + " " + ctx.Request.Path + ctx.Request.QueryString + " -> " + ctx.Response.StatusCode);
        });
        StandInPortal.Map(app, state);
        StandInWeChat.Map(app, state);
        // Every other path is a CDN file. The catch-all route has the lowest precedence.
        app.Map("/{**path}", (HttpContext ctx) => StandInCdn.Serve(ctx, state.CdnRoot));
        // A state folder this call made up is removed when the server stops.
        if (tempState) app.Lifetime.ApplicationStopped.Register(() => { try { Directory.Delete(stateDir, true); } catch (IOException) { } });
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    /// <summary>The state of a started server (folders, issued sign-in codes), for tests.</summary>
    public static StandInState StateOf(WebApplication app)
    {
        return app.Services.GetRequiredService<StandInState>();
    }

    /// <summary>Issues a one-time WeChat sign-in code for the named stand-in user (profile from data/wechat/users.json).</summary>
    public static string IssueCode(WebApplication app, string user = "standin")
    {
        return StateOf(app).IssueCode(user);
    }

    /// <summary>Usage: --urls http://127.0.0.1:5080 --data &lt;dir&gt; --cdn &lt;dir&gt; --state &lt;dir&gt; --quiet</summary>
    public static void Main(string[] args)
    {
        string url = "http://127.0.0.1:5080", data = null, cdn = null, stateDir = null;
        bool log = true;
        for (int i = 0; i < args.Length; i++)
        {
            string next = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--urls": url = next; i++; break;
                case "--data": data = next; i++; break;
                case "--cdn": cdn = next; i++; break;
                case "--state": stateDir = next; i++; break;
                case "--quiet": log = false; break;
                default: Console.Error.WriteLine("unknown argument " + args[i]); Environment.Exit(2); break;
            }
        }
        // A fixed state folder, so sign-in tokens survive a restart (a returning user can refresh).
        stateDir = stateDir ?? Path.Combine(Path.GetTempPath(), "standin-server-state");
        WebApplication app = Start(url, data, cdn, stateDir, log);
        StandInState s = StateOf(app);
        Console.WriteLine("stand-in server on " + string.Join(", ", app.Urls) + "  data=" + s.DataDir + "  cdn=" + s.CdnRoot + "  state=" + s.StateDir);
        app.WaitForShutdownAsync().GetAwaiter().GetResult();
    }

    /// <summary>The data folder next to this source file, else stubs/Server/data above the current folder.</summary>
    static string DefaultDataDir([CallerFilePath] string sourceFile = "")
    {
        string beside = Path.Combine(Path.GetDirectoryName(sourceFile) ?? ".", "data");
        if (Directory.Exists(beside)) return beside;
        for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
        {
            string candidate = Path.Combine(d.FullName, "stubs", "Server", "data");
            if (Directory.Exists(candidate)) return candidate;
        }
        return Path.Combine(Directory.GetCurrentDirectory(), "data");
    }
}

/// <summary>
/// Folders and the writable records of one server. Every record is a JSON file in StateDir,
/// read and written under one lock.
/// </summary>
public sealed class StandInState
{
    public readonly string DataDir, CdnRoot, StateDir;
    readonly object gate = new object();
    internal static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public StandInState(string dataDir, string cdnRoot, string stateDir)
    {
        DataDir = dataDir; CdnRoot = cdnRoot; StateDir = stateDir;
    }

    /// <summary>A JSON file of the read-only data folder, e.g. "portal/apps.json"; an empty object when missing.</summary>
    public JsonObject Data(string relPath)
    {
        string path = Path.Combine(DataDir, relPath);
        return File.Exists(path) ? (JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject()) : new JsonObject();
    }

    /// <summary>Reads the state record, lets change edit it, writes it back; returns change's result.</summary>
    public T Update<T>(string name, Func<JsonObject, T> change)
    {
        lock (gate)
        {
            string path = Path.Combine(StateDir, name + ".json");
            JsonObject doc = File.Exists(path) ? (JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject()) : new JsonObject();
            T result = change(doc);
            File.WriteAllText(path, doc.ToJsonString(JsonOut));
            return result;
        }
    }

    /// <summary>A copy of a state record (empty when none was written yet).</summary>
    public JsonObject Read(string name)
    {
        return Update(name, doc => (JsonObject)doc.DeepClone());
    }

    /// <summary>Appends one JSON line to StateDir/&lt;name&gt;.jsonl.</summary>
    public void Append(string name, JsonObject entry)
    {
        entry["time"] = DateTime.UtcNow.ToString("o");
        lock (gate) File.AppendAllText(Path.Combine(StateDir, name + ".jsonl"), entry.ToJsonString(JsonOut) + "\n");
    }

    public string IssueCode(string user)
    {
        string code = "issued-" + Guid.NewGuid().ToString("N");
        Update("codes", doc => doc[code] = user);
        return code;
    }

    /// <summary>The portal's user record for a union id, created on first sight with a new uid.</summary>
    public JsonObject User(string unionid, string openid = null)
    {
        return Update("users", doc =>
        {
            JsonObject u = doc[unionid] as JsonObject;
            if (u == null)
            {
                u = new JsonObject { ["uid"] = (doc.Count + 1).ToString(), ["unionid"] = unionid, ["openid"] = "", ["created"] = DateTime.UtcNow.ToString("o") };
                doc[unionid] = u;
            }
            if (!string.IsNullOrEmpty(openid)) u["openid"] = openid;
            return (JsonObject)u.DeepClone();
        });
    }
}

/// <summary>Small request and reply helpers shared by the portal and WeChat stand-ins.</summary>
internal static class StandInHttpUtil
{
    /// <summary>
    /// Every field the request carries, as strings: the query, then a JSON-object body or form
    /// fields (later wins). The client sends JSON bodies with no Content-Type and sometimes on GET.
    /// </summary>
    public static async Task<Dictionary<string, string>> Fields(HttpContext ctx)
    {
        Dictionary<string, string> f = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> q in ctx.Request.Query)
            f[q.Key] = q.Value.ToString();
        if (ctx.Request.ContentType != null && ctx.Request.ContentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
        {
            IFormCollection form = await ctx.Request.ReadFormAsync();
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> kv in form) f[kv.Key] = kv.Value.ToString();
            return f;
        }
        // The body is read as text whatever Content-Type says: a JSON object, else "a=b&c=d" pairs.
        string body;
        using (StreamReader reader = new StreamReader(ctx.Request.Body, Encoding.UTF8)) body = await reader.ReadToEndAsync();
        body = body.Trim().TrimStart('\uFEFF');
        if (body.Length > 0 && !body.StartsWith("{"))
        {
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> kv in Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(body))
                f[kv.Key] = kv.Value.ToString();
        }
        else if (body.StartsWith("{"))
        {
            try
            {
                using JsonDocument doc = JsonDocument.Parse(body);
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    f[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                        : p.Value.ValueKind == JsonValueKind.Null ? "" : p.Value.GetRawText();
            }
            catch (JsonException) { f["#badjson"] = body; }
        }
        return f;
    }

    public static string Get(this Dictionary<string, string> f, string key)
    {
        return f.TryGetValue(key, out string v) && v != null ? v : "";
    }

    /// <summary>Writes a JSON object reply (always an object, as the portal and the sign-in service answer).</summary>
    public static Task Reply(HttpContext ctx, JsonObject body)
    {
        ctx.Response.ContentType = "application/json; charset=utf-8";
        return ctx.Response.WriteAsync(body.ToJsonString(StandInState.JsonOut));
    }

    /// <summary>Scheme and host the request came in on, e.g. "http://127.0.0.1:5080"; replaces "{base}" in data URLs.</summary>
    public static string Base(HttpContext ctx)
    {
        return ctx.Request.Scheme + "://" + ctx.Request.Host.Value;
    }

    public static long UnixNow()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
