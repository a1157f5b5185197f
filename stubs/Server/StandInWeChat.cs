// Stand-in for the WeChat sign-in service (/sns/...): codes -> tokens -> user profile, field names as ResponseBean parses them.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

/// <summary>
/// A sign-in code names a stand-in user: "standin-code-&lt;name&gt;" (what the device stand-in
/// produces; may be used again) or a one-time code from StandInServer.IssueCode. The user's
/// openid is "openid-&lt;name&gt;", unionid "unionid-&lt;name&gt;", and the profile comes from
/// data/wechat/users.json (by name, else "default"). Tokens are kept in state tokens.json.
/// Errors are {"errcode":n,"errmsg":...}; success replies carry no errcode (the client reads 0).
/// </summary>
internal static class StandInWeChat
{
    const int AccessSeconds = 7200, RefreshSeconds = 30 * 86400;

    public static void Map(WebApplication app, StandInState s)
    {
        app.Map("/sns/oauth2/access_token", ctx => AccessToken(ctx, s));
        app.Map("/sns/oauth2/refresh_token", ctx => RefreshToken(ctx, s));
        app.Map("/sns/userinfo", ctx => UserInfo(ctx, s));
    }

    static Task Error(HttpContext ctx, int code, string msg)
    {
        return StandInHttpUtil.Reply(ctx, new JsonObject { ["errcode"] = code, ["errmsg"] = msg });
    }

    /// <summary>GET ?grant_type=authorization_code&amp;appid=&amp;code=&amp;secret=</summary>
    static async Task AccessToken(HttpContext ctx, StandInState s)
    {
        Dictionary<string, string> f = await StandInHttpUtil.Fields(ctx);
        if (f.Get("grant_type") != "authorization_code") { await Error(ctx, 40002, "invalid grant_type"); return; }
        if (f.Get("appid") == "") { await Error(ctx, 40013, "invalid appid"); return; }
        if (f.Get("secret") == "") { await Error(ctx, 40125, "invalid appsecret"); return; }
        string code = f.Get("code"), name = null;
        if (code.StartsWith("standin-code-") && code.Length > "standin-code-".Length) name = code.Substring("standin-code-".Length);
        else name = s.Update("codes", doc =>
        {
            string n = (string)doc[code];
            doc.Remove(code);   // a server-issued code works once
            return n;
        });
        if (string.IsNullOrEmpty(name)) { await Error(ctx, 40029, "invalid code"); return; }
        await StandInHttpUtil.Reply(ctx, NewTokens(s, name, f.Get("appid"), null));
    }

    /// <summary>GET ?grant_type=refresh_token&amp;appid=&amp;refresh_token=: a new access token for the same user.</summary>
    static async Task RefreshToken(HttpContext ctx, StandInState s)
    {
        Dictionary<string, string> f = await StandInHttpUtil.Fields(ctx);
        if (f.Get("grant_type") != "refresh_token") { await Error(ctx, 40002, "invalid grant_type"); return; }
        string refresh = f.Get("refresh_token");
        JsonObject rec = s.Read("tokens")["refresh:" + refresh] as JsonObject;
        if (refresh == "" || rec == null) { await Error(ctx, 40030, "invalid refresh_token"); return; }
        if ((long)rec["expires"] < StandInHttpUtil.UnixNow()) { await Error(ctx, 42002, "refresh_token expired"); return; }
        if (f.Get("appid") != (string)rec["appid"]) { await Error(ctx, 40013, "invalid appid"); return; }
        await StandInHttpUtil.Reply(ctx, NewTokens(s, (string)rec["name"], (string)rec["appid"], refresh));
    }

    /// <summary>GET ?access_token=&amp;openid=: the profile of the token's user.</summary>
    static async Task UserInfo(HttpContext ctx, StandInState s)
    {
        Dictionary<string, string> f = await StandInHttpUtil.Fields(ctx);
        JsonObject rec = s.Read("tokens")["access:" + f.Get("access_token")] as JsonObject;
        if (f.Get("access_token") == "" || rec == null) { await Error(ctx, 40001, "invalid credential, access_token is invalid"); return; }
        if ((long)rec["expires"] < StandInHttpUtil.UnixNow()) { await Error(ctx, 42001, "access_token expired"); return; }
        string name = (string)rec["name"];
        if (f.Get("openid") != "openid-" + name) { await Error(ctx, 40003, "invalid openid"); return; }

        JsonObject users = s.Data("wechat/users.json");
        JsonObject profile = (users[name] ?? users["default"] ?? new JsonObject()).DeepClone() as JsonObject ?? new JsonObject();
        JsonObject reply = new JsonObject
        {
            ["openid"] = "openid-" + name,
            ["nickname"] = (string)profile["nickname"] ?? name,
            ["sex"] = profile["sex"] == null ? 0 : (int)profile["sex"],
            ["province"] = (string)profile["province"] ?? "",
            ["city"] = (string)profile["city"] ?? "",
            ["country"] = (string)profile["country"] ?? "",
            ["headimgurl"] = ((string)profile["headimgurl"] ?? "{base}/config/appicon.png").Replace("{base}", StandInHttpUtil.Base(ctx)),
            // Always an array: the client loops over it and fails on null.
            ["privilege"] = profile["privilege"]?.DeepClone() as JsonArray ?? new JsonArray(),
            ["unionid"] = "unionid-" + name,
        };
        await StandInHttpUtil.Reply(ctx, reply);
    }

    /// <summary>Issues an access token and a refresh token (a refresh keeps the old refresh token, as WeChat does) and records the user with the portal.</summary>
    static JsonObject NewTokens(StandInState s, string name, string appid, string keepRefresh)
    {
        string access = "at-" + Guid.NewGuid().ToString("N"), refresh = keepRefresh ?? "rt-" + Guid.NewGuid().ToString("N");
        long now = StandInHttpUtil.UnixNow();
        s.Update("tokens", doc =>
        {
            doc["access:" + access] = new JsonObject { ["name"] = name, ["appid"] = appid, ["expires"] = now + AccessSeconds };
            if (keepRefresh == null) doc["refresh:" + refresh] = new JsonObject { ["name"] = name, ["appid"] = appid, ["expires"] = now + RefreshSeconds };
            return 0;
        });
        s.User("unionid-" + name, "openid-" + name);
        return new JsonObject
        {
            ["access_token"] = access, ["expires_in"] = AccessSeconds, ["refresh_token"] = refresh,
            ["openid"] = "openid-" + name, ["scope"] = "snsapi_userinfo", ["unionid"] = "unionid-" + name,
        };
    }
}
