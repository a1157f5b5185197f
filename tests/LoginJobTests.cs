using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// WeChat log-in and its refused code, admin log-in, WeChat resume, switch account, tap to log in,
// network change and switch, from the start command (new user, guest and guest resume are in
// StartJobTests); the token request and the user data asked for, in the test's own program world.
public class LoginJobTests
{
    const string WXButton = "Canvas/MainLayerUI/Panel/WXLoginButton";
    const string GuestButton = "Canvas/MainLayerUI/Panel/GuestLoginButton";
    // The device stand-in's first WeChat code names the sign-in stand-in's "default" profile.
    const string WXName = "Canvas/MenuUI/title/username: text = \"Stand-in User\"";

    static string Db(string dir) => Path.Combine(dir, "run", "persistent", "ARBrowser3");

    static int Count(AppRun app, string text) => app.Lines.Count(l => l.Contains(text));

    static bool WaitCount(AppRun app, string text, int n, int seconds = 30)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (Count(app, text) < n)
        {
            if (DateTime.UtcNow > end) return false;
            Thread.Sleep(100);
        }
        return true;
    }

    static string Dump(AppRun app) => string.Join("\n", app.Lines);

    /// <summary>A work folder whose store holds a WeChat user signed in through the button.</summary>
    static string DirWithWXUser()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "open_reporter", "1");
        using (AppRun app = new AppRun(dir))
        {
            Assert.True(app.WaitFor(WXButton + ": shown"), Dump(app));
            app.Send("click " + WXButton);
            Assert.True(app.WaitFor(WXName), Dump(app));
            Assert.True(app.Quit());
        }
        return dir;
    }

    static (string unionid, string token, string lasttime, int type) LastUser(string dir)
    {
        using (var db = new SQLite.SQLiteConnection(Db(dir)))
        {
            var row = db.Query<UserRow>("select unionid, refreshtoken, lasttime, type from userinfos order by id desc limit 1").Single();
            return (row.unionid, row.refreshtoken, row.lasttime, row.type);
        }
    }

    public class UserRow
    {
        public string unionid { get; set; }
        public string refreshtoken { get; set; }
        public string lasttime { get; set; }
        public int type { get; set; }
    }

    /// <summary>The in-process world with nobody logged in: a user an earlier test left is logged out (24006).</summary>
    static void LoggedOutInWorld()
    {
        World.Boot();
        Assert.True(FrameLoop.RunUntil(World.SceneSettled, 20));
        int type = 0;
        MessageCenter.Instance.SendMsg(new EventMessage(24009, d => type = (int)d[0]));
        if (type == -999) return;
        MessageCenter.Instance.SendMsg(new MessageBase(24006));
        Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == "mainSceneugui" && World.SceneSettled(), 20));
    }

    // The token request (24002) after a WeChat log-in: the code's new refresh token goes to the user.
    [Fact]
    public void TokenRequestAfterAWeChatLogInGivesTheUserItsNewRefreshToken()
    {
        LoggedOutInWorld();
        try
        {
            MessageCenter.Instance.SendMsg(new IntegerMessage(24004, (int)UserType.ThirdPartyUser));
            Assert.True(FrameLoop.RunUntil(() => (new DataBase("userbean").Value as UserInfoBean)?.type == 2 && World.SceneSettled(), 20));
            UserInfoBean user = (UserInfoBean)new DataBase("userbean").Value;
            string first = user.refreshtoken;
            MessageCenter.Instance.SendMsg(new IntegerMessage(24002, (int)UserType.ThirdPartyUser));
            Assert.True(FrameLoop.RunUntil(() => user.refreshtoken != first, 10));
            Assert.NotNull(StandInServer.StateOf(World.Server).Read("tokens")["refresh:" + user.refreshtoken]);
        }
        finally { LoggedOutInWorld(); }
    }

    // The user data asked for with nobody logged in (none stored at the start, or logged out): each
    // kind of user answers none.
    [Fact]
    public void UserDataAskedForWithNobodyLoggedInAnswersNone()
    {
        LoggedOutInWorld();
        foreach (UserType kind in new[] { UserType.GuestUser, UserType.ThirdPartyUser, UserType.AdminUser })
        {
            object[] answer = null;
            UserInfoManager.Instance.GetUserWidget((int)kind).getUserData(d => answer = d, "asked");
            Assert.NotNull(answer);
            Assert.Null(answer[0]);
        }
    }

    [Fact]
    public void WeChatLogInStoresTheUserAndAResumeRefreshesItsToken()
    {
        string dir = DirWithWXUser();
        var stored = LastUser(dir);
        Assert.Equal(("unionid-1", 2), (stored.unionid, stored.type));
        Assert.StartsWith("rt-", stored.token);

        using (AppRun again = new AppRun(dir))
        {
            Assert.True(again.WaitFor(WXName), Dump(again));
            Assert.True(again.WaitFor("saveUserinfo"), Dump(again));
            Assert.Contains(again.Lines, l => l.Contains("/sns/oauth2/refresh_token?") && l.Contains(stored.token));
            Assert.DoesNotContain(again.Lines, l => l.Contains(WXButton + ": shown"));
            Assert.True(again.Quit());
        }
        var refreshed = LastUser(dir);
        Assert.Equal((stored.unionid, stored.token), (refreshed.unionid, refreshed.token));
        Assert.True(double.Parse(refreshed.lasttime) >= double.Parse(stored.lasttime));
    }

    [Fact]
    public void AdminChannelLogsInAtStart()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "channelid", "-1");
        using (AppRun app = new AppRun(dir))
        {
            Assert.True(app.WaitFor("Canvas/MenuUI/title/username: text"), Dump(app));
            Assert.DoesNotContain(app.Lines, l => l.Contains("LoginButton: shown"));
            Assert.True(app.Quit());
        }
        Assert.Equal(("admin", 0), (LastUser(dir).unionid, LastUser(dir).type));
    }

    [Fact]
    public void SwitchAccountLogsOutToTheLogInSceneAndTheNextStartStaysThere()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "open_reporter", "1");
        using (AppRun app = new AppRun(dir))
        {
            Assert.True(app.WaitFor(GuestButton + ": shown"), Dump(app));
            app.Send("click " + GuestButton);
            // Back on the log-in scene with both buttons offered again; the other account signs in
            // and logs out too.
            for (int n = 1; n <= 2; n++)
            {
                // A scene load asked for while one is still running is dropped: wait for the
                // bookshelf.
                Assert.True(WaitCount(app, "BrowserSceneActiveState DoEnter", n), Dump(app));
                app.Send("click Canvas/MenuUI/content/userdomain/LogoutButton");
                Assert.True(WaitCount(app, "Canvas/DialogTipUI/div/errortitle: text = \"确认切换？\"", n), Dump(app));
                Assert.True(WaitCount(app, "Canvas/DialogTipUI: shown", n), Dump(app));
                app.Send("click Canvas/DialogTipUI/div/YesButton");
                Assert.True(WaitCount(app, WXButton + ": shown", n + 1), Dump(app));
                Assert.True(WaitCount(app, GuestButton + ": shown", n + 1), Dump(app));
                if (n == 1)
                {
                    app.Send("click " + WXButton);
                    Assert.True(app.WaitFor(WXName), Dump(app));
                }
            }
            Assert.True(app.Quit());
        }
        // The log-outs are kept: the next start shows the log-in scene, no user is stored.
        using (AppRun again = new AppRun(dir))
        {
            Assert.True(again.WaitFor(WXButton + ": shown"), Dump(again));
            Assert.DoesNotContain(again.Lines, l => l.Contains("Canvas/MenuUI/title/username"));
            Assert.True(again.Quit());
        }
        using (var db = new SQLite.SQLiteConnection(Db(dir)))
            Assert.Equal(0, db.ExecuteScalar<int>("select count(*) from userinfos"));
    }

    [Fact]
    public void NetworkChangesRunTheirHandlers()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "open_reporter", "1");
        const string saved = "[log] saveUserinfo", refresh = "urlstring = https://api.weixin.qq.com/sns/oauth2/refresh_token?";
        const string wifiOnly = "isonleywifi  setting = unionid-1ONLYWIFI";
        using (AppRun app = new AppRun(dir))
        {
            // On the log-in scene nobody is logged in yet: carrier data has nothing to pause.
            Assert.True(app.WaitFor(WXButton + ": shown"), Dump(app));
            app.Send("net 1");
            app.Send("net 3");
            // A user who has just logged in gets the reports and the switch, as a resumed one does.
            app.Send("click " + WXButton);
            Assert.True(app.WaitFor(WXName), Dump(app));
            Assert.True(WaitCount(app, saved, 1), Dump(app));
            // the switch's start position is saved once
            Assert.True(WaitCount(app, wifiOnly, 1), Dump(app));

            // Carrier data (1, 3) and Wi-Fi (2) each make the WeChat user's info be fetched again.
            int n = 1;
            foreach (string state in new[] { "1", "2", "3" })
            {
                app.Send("net " + state);
                Assert.True(WaitCount(app, saved, ++n), "state " + state + "\n" + Dump(app));
            }
            Assert.Equal(n - 1, Count(app, refresh));

            // No network (0) goes to the sub-app data's pause of installs: no sign-in request.
            app.Send("net 0");
            app.Send("net 2");
            Assert.True(WaitCount(app, saved, n + 1), Dump(app));
            Assert.Equal(n, Count(app, refresh));

            app.Send("click Canvas/OnlyWiFiDown");
            Assert.True(WaitCount(app, wifiOnly, 2), Dump(app));
            Assert.DoesNotContain(app.Lines, l => l.StartsWith("[error]"));
            Assert.True(app.Quit());
        }
    }

    [Fact]
    public void ResumeWhoseTokenIsRejectedOpensTheBookshelfMarkedExpiredAndItsTapLeadsToTheLogIn()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "open_reporter", "1");
        using (AppRun first = new AppRun(dir))
        {
            Assert.True(first.WaitFor(GuestButton + ": shown"), Dump(first));
            Assert.True(first.Quit());
        }
        // A WeChat user whose refresh token the sign-in service never issued.
        string now = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
        using (var db = new SQLite.SQLiteConnection(Db(dir)))
            db.Execute("insert into userinfos (unionid,username,headimgurl,refreshtoken,lasttime,type,lastuser) values (?,?,?,?,?,?,?)",
                "unionid-gone", "Gone Reader", "", "rt-never-issued", now, 2, 1);

        using (AppRun app = new AppRun(dir))
        {
            // The session counts as resumed before the renewal, which the sign-in service refuses:
            // the token is marked expired and the menu offers to log in.
            Assert.True(app.WaitFor("\"errcode\":40030"), Dump(app));
            Assert.True(app.WaitFor("BrowserSceneActiveState DoEnter"), Dump(app));
            Assert.True(app.WaitFor("Canvas/MenuUI/title/username: text = \"点击登录\""), Dump(app));
            Assert.DoesNotContain(app.Lines, l => l.Contains("LoginButton: shown"));
            Assert.Equal(("unionid-gone", "rt-never-issued"), (LastUser(dir).unionid, LastUser(dir).token));
            // The tap leads to the log-in scene, as a log-out does.
            app.Send("click Canvas/MenuUI/title/username");
            Assert.True(app.WaitFor(WXButton + ": shown"), Dump(app));
            Assert.True(app.Quit());
        }
    }

    [Fact]
    public void RefusedCodeShowsTheLogInFailedTipWhoseButtonsRetryOrOfferTheButtonsAgain()
    {
        // The sign-in service refuses the code's exchange when the app's secret is empty.
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "open_reporter", "1");
        AppRun.SetExtConfig(dir, "WX_SECRET", "\"\"");
        const string exchange = "urlstring = https://api.weixin.qq.com/sns/oauth2/access_token?";
        foreach (string button in new[] { "YesButton", "NoButton" })
            using (AppRun app = new AppRun(dir))
            {
                Assert.True(app.WaitFor(WXButton + ": shown"), Dump(app));
                app.Send("click " + WXButton);
                Assert.True(app.WaitFor("Canvas/DialogTipUI/div/errortitle: text = \"登陆失败\""), Dump(app));
                Assert.True(app.WaitFor("Canvas/DialogTipUI/div/YesButton: text = \"重试\""), Dump(app));
                Assert.True(app.WaitFor("Canvas/DialogTipUI: shown"), Dump(app));
                app.Send("click Canvas/DialogTipUI/div/" + button);
                // "重试" sends the code again; "取消" offers the log-in buttons again.
                if (button == "YesButton") Assert.True(WaitCount(app, exchange, 2), Dump(app));
                else Assert.True(WaitCount(app, WXButton + ": shown", 2), Dump(app));
                Assert.True(app.Quit());
            }
    }
}
