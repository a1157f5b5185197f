// Stand-in for the portal API (/api/...): app lists from the data folder; counters, usage, uploads and logs recorded from each request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

/// <summary>
/// Answers the URLs of WebConfig.cs on any method (the client sends JSON bodies on POST and on GET).
/// Replies are JSON objects: lists as {"errno":0,"data":[...]}, the rest with "errno" (0 = ok) and "errmsg".
/// </summary>
internal static class StandInPortal
{
    public static void Map(WebApplication app, StandInState s)
    {
        app.Map("/api/weixin/allUserApp", ctx => AllUserApp(ctx, s));
        app.Map("/api/weixin/free", ctx => FreeApps(ctx, s));
        app.Map("/api/down_count/add", ctx => Count(ctx, s, "down_count", "cid"));
        app.Map("/api/share/add", ctx => Count(ctx, s, "share", "type"));
        app.Map("/api/weixin/getOneAppInfo", ctx => GetOneAppInfo(ctx, s));
        app.Map("/api/weixin/updateAppUseInfo", ctx => UpdateAppUseInfo(ctx, s));
        app.Map("/api/file/upload", ctx => Upload(ctx, s));
        app.Map("/api/weixin/addLog", ctx => AddLog(ctx, s));
    }

    static JsonObject Ok(string msg = "ok") { return new JsonObject { ["errno"] = 0, ["errmsg"] = msg }; }
    static JsonObject Fail(string msg) { return new JsonObject { ["errno"] = 1, ["errmsg"] = msg, ["data"] = new JsonArray() }; }

    /// <summary>The app entries of data/portal/&lt;file&gt; for one company (mid), with "{base}" in URLs made absolute.</summary>
    static IEnumerable<JsonObject> Apps(StandInState s, string file, string mid, HttpContext ctx)
    {
        JsonArray list = s.Data("portal/" + file)[mid] as JsonArray ?? new JsonArray();
        foreach (JsonObject app in list.OfType<JsonObject>())
        {
            JsonObject copy = (JsonObject)app.DeepClone();
            copy["url"] = ((string)copy["url"] ?? "").Replace("{base}", StandInHttpUtil.Base(ctx));
            yield return copy;
        }
    }

    /// <summary>
    /// POST {"isVideo","isFree","mid","union_id"}: the apps of company mid that this user owns
    /// (entries without "unionids" belong to everyone), each with the user's usage record.
    /// </summary>
    static async Task AllUserApp(HttpContext ctx, StandInState s)
    {
        Dictionary<string, string> f = await StandInHttpUtil.Fields(ctx);
        string mid = f.Get("mid"), unionid = f.Get("union_id");
        if (mid == "" || unionid == "") { await StandInHttpUtil.Reply(ctx, Fail("mid and union_id are required")); return; }
        JsonObject user = s.User(unionid);
        JsonObject usage = s.Read("usage");
        JsonArray data = new JsonArray();
        foreach (JsonObject app in Apps(s, "apps.json", mid, ctx))
        {
            JsonArray owners = app["unionids"] as JsonArray;
            if (owners != null && owners.Count > 0 && !owners.Any(o => (string)o == unionid)) continue;
            string cid = (string)app["cid"];
            JsonObject rec = usage[UsageKey(mid, unionid, cid)] as JsonObject ?? new JsonObject();
            data.Add(new JsonObject
            {
                ["uid"] = (string)user["uid"], ["mid"] = mid, ["cid"] = cid, ["openid"] = (string)user["openid"],
                ["activateTime"] = Str(rec, "activateTime"), ["lastUseTime"] = Str(rec, "lastUseTime"),
                ["usedTime"] = Str(rec, "usedTime"), ["useProgress"] = Str(rec, "useProgress"), ["other"] = Str(rec, "other"),
                ["url"] = (string)app["url"], ["cName"] = (string)app["cName"],
            });
        }
        JsonObject reply = Ok();
        reply["data"] = data;
        await StandInHttpUtil.Reply(ctx, reply);
    }

    /// <summary>POST {"mid":"&lt;free bucket&gt;"}: the free apps of that bucket from data/portal/free.json.</summary>
    static async Task FreeApps(HttpContext ctx, StandInState s)
    {
        Dictionary<string, string> f = await StandInHttpUtil.Fields(ctx);
        string mid = f.Get("mid");
        if (mid == "") { await StandInHttpUtil.Reply(ctx, Fail("mid is required")); return; }
        JsonArray data = new JsonArray();
        foreach (JsonObject app in Apps(s, "free.json", mid, ctx))
            data.Add(new JsonObject { ["mid"] = mid, ["cid"] = (string)app["cid"], ["url"] = (string)app["url"], ["cName"] = (string)app["cName"] });
        JsonObject reply = Ok();
        reply["data"] = data;
        await StandInHttpUtil.Reply(ctx, reply);
    }

    /// <summary>
    /// GET ?mid=&amp;cid=&amp;[type=]&amp;deviceId=&amp;device=: adds one to the counter "&lt;kind&gt;/&lt;mid&gt;/&lt;cid or type&gt;"
    /// (state counters.json) and logs the request (counts.jsonl). Answers {"errno":0,"errmsg","count"}.
    /// </summary>
    static async Task Count(HttpContext ctx, StandInState s, string kind, string keyField)
    {
        Dictionary<string, string> f = await StandInHttpUtil.Fields(ctx);
        string mid = f.Get("mid"), key = f.Get(keyField);
        if (mid == "" || key == "") { await StandInHttpUtil.Reply(ctx, Fail("mid and " + keyField + " are required")); return; }
        if (kind == "share" && key != "0" && key != "1") { await StandInHttpUtil.Reply(ctx, Fail("type must be 0 (image) or 1 (video)")); return; }
        string name = kind + "/" + mid + "/" + key;
        int count = s.Update("counters", doc =>
        {
            int n = (doc[name] == null ? 0 : (int)doc[name]) + 1;
            doc[name] = n;
            return n;
        });
        JsonObject entry = new JsonObject { ["counter"] = name };
        foreach (KeyValuePair<string, string> kv in f) entry[kv.Key] = kv.Value;
        s.Append("counts", entry);
        JsonObject reply = Ok();
        reply["count"] = count;
        await StandInHttpUtil.Reply(ctx, reply);
    }

    static string UsageKey(string mid, string unionid, string cid) { return mid + "/" + unionid + "/" + cid; }
    static string Str(JsonObject o, string key) { return o[key] == null ? "" : o[key].ToString(); }

    /// <summary>
    /// Body {"mid","cid","union_id"}: the user's usage record for that app (state usage.json), created
    /// on first request (activated now, usedTime "0"). All values are strings, as the client casts them.
    /// </summary>
    static async Task GetOneAppInfo(HttpContext ctx, StandInState s)
    {
        Dictionary<string, string> f = await StandInHttpUtil.Fields(ctx);
        string mid = f.Get("mid"), unionid = f.Get("union_id"), cid = f.Get("cid");
        if (mid == "" || unionid == "") { await StandInHttpUtil.Reply(ctx, Fail("mid and union_id are required")); return; }
        JsonObject user = s.User(unionid);
        JsonObject rec = s.Update("usage", doc =>
        {
            string k = UsageKey(mid, unionid, cid);
            if (!(doc[k] is JsonObject r))
            {
                r = new JsonObject { ["openId"] = (string)user["openid"], ["activateTime"] = StandInHttpUtil.UnixNow().ToString(), ["lastUseTime"] = "", ["usedTime"] = "0", ["useProgress"] = "", ["other"] = "" };
                doc[k] = r;
            }
            return (JsonObject)r.DeepClone();
        });
        string progress = Str(rec, "useProgress");
        JsonObject data = new JsonObject();
        foreach (string key in new[] { "openId", "activateTime", "lastUseTime", "usedTime", "useProgress", "other" }) data[key] = Str(rec, key);
        data["percent"] = double.TryParse(progress, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _) ? progress : "0";
        JsonObject reply = Ok();
        reply["data"] = data;
        await StandInHttpUtil.Reply(ctx, reply);
    }

    /// <summary>Body {"mid","cid","unionId","openId","useProgress","usedTime","other"}: stores them as the usage record; usedTime must be a whole number.</summary>
    static async Task UpdateAppUseInfo(HttpContext ctx, StandInState s)
    {
        Dictionary<string, string> f = await StandInHttpUtil.Fields(ctx);
        string mid = f.Get("mid"), unionid = f.Get("unionId"), cid = f.Get("cid");
        if (mid == "" || unionid == "") { await StandInHttpUtil.Reply(ctx, Fail("mid and unionId are required")); return; }
        if (!long.TryParse(f.Get("usedTime"), out long used) || used < 0) { await StandInHttpUtil.Reply(ctx, Fail("usedTime must be a whole number")); return; }
        s.User(unionid, f.Get("openId"));
        s.Update("usage", doc =>
        {
            string k = UsageKey(mid, unionid, cid);
            JsonObject r = doc[k] as JsonObject ?? new JsonObject { ["activateTime"] = StandInHttpUtil.UnixNow().ToString() };
            r["openId"] = f.Get("openId"); r["usedTime"] = used.ToString(); r["useProgress"] = f.Get("useProgress");
            r["other"] = f.Get("other"); r["lastUseTime"] = StandInHttpUtil.UnixNow().ToString();
            doc[k] = r;
            return 0;
        });
        await StandInHttpUtil.Reply(ctx, Ok());
    }

    /// <summary>Multipart field "file": saved as uploads/&lt;id&gt;.bin. Answers {"errno":0,"id","size","md5"}.</summary>
    static async Task Upload(HttpContext ctx, StandInState s)
    {
        IFormFile file = ctx.Request.HasFormContentType ? (await ctx.Request.ReadFormAsync()).Files.GetFile("file") : null;
        if (file == null) { await StandInHttpUtil.Reply(ctx, Fail("multipart field 'file' is required")); return; }
        byte[] bytes;
        using (MemoryStream ms = new MemoryStream()) { await file.CopyToAsync(ms); bytes = ms.ToArray(); }
        string md5 = Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
        int id = s.Update("uploads", doc =>
        {
            int n = doc.Count + 1;
            doc[n.ToString()] = new JsonObject { ["name"] = file.FileName, ["size"] = bytes.Length, ["md5"] = md5, ["time"] = DateTime.UtcNow.ToString("o") };
            return n;
        });
        Directory.CreateDirectory(Path.Combine(s.StateDir, "uploads"));
        await File.WriteAllBytesAsync(Path.Combine(s.StateDir, "uploads", id + ".bin"), bytes);
        JsonObject reply = Ok();
        reply["id"] = id; reply["size"] = bytes.Length; reply["md5"] = md5;
        await StandInHttpUtil.Reply(ctx, reply);
    }

    /// <summary>Body {"mid","union_id","file_id"}: file_id must name an upload; the entry goes to logs.jsonl.</summary>
    static async Task AddLog(HttpContext ctx, StandInState s)
    {
        Dictionary<string, string> f = await StandInHttpUtil.Fields(ctx);
        if (f.Get("mid") == "") { await StandInHttpUtil.Reply(ctx, Fail("mid is required")); return; }
        if (s.Read("uploads")[f.Get("file_id")] == null) { await StandInHttpUtil.Reply(ctx, Fail("unknown file_id")); return; }
        s.Append("logs", new JsonObject { ["mid"] = f.Get("mid"), ["union_id"] = f.Get("union_id"), ["file_id"] = f.Get("file_id") });
        await StandInHttpUtil.Reply(ctx, Ok());
    }
}
