/*
 * Tests settings and service features in two ways. Some run the whole app as a separate process
 * through AppRun, set up through extconfig keys, environment variables and files in a fresh
 * directory, and then send input commands and wait for the lines it prints. Others boot World
 * in-process, send MessageCenter or DataManager messages and watch the results with Probe
 * listeners. Tests that need a server read its recorded state (counters, usage, users, logs) back
 * to check what was sent. Settings are checked in the persisted playerprefs.json after the process
 * has quit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using QUAROVEL;
using Xunit;

// Update notice, help/QA, Wi-Fi-only switch, orientation, AR errors, usage statistics, error tips
// and log upload, purchase.
public class SettingsAndServiceJobTests
{

    /// <summary>
    /// Input command that logs in as a guest, the usual way from the login screen to the bookshelf.
    /// </summary>
    const string Guest = "click Canvas/MainLayerUI/Panel/GuestLoginButton";

    /// <summary>
    /// An AppRun's PlayerPrefs live as JSON in its own directory. The tests read them only after
    /// Quit.
    /// </summary>
    static string Prefs(string dir) { return File.ReadAllText(Path.Combine(dir, "run", "persistent", "playerprefs.json")); }

    /// <summary>
    /// Waits for any earlier load to settle before checking the scene, then asks for
    /// BrowserSceneugui with 27018 and waits until it is active and settled. The 5 extra frames let
    /// its controllers start.
    /// </summary>
    static void InBrowserScene()
    {
        World.Boot();
        Assert.True(FrameLoop.RunUntil(World.SceneSettled, 20));
        if (SceneManager.GetActiveScene().name == "BrowserSceneugui") return;
        MessageCenter.Instance.SendMsg(new MessageBase(27018));
        Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == "BrowserSceneugui" && World.SceneSettled(), 20));
        FrameLoop.RunFrames(5);
    }

    static CanvasGroup Group(string path) { return GameObject.Find(path).GetComponent<CanvasGroup>(); }

    // A higher build in config/appinfo.txt shows the version button's tip; its click opens the download page; an equal build shows none.
    [Fact]
    public void NewerLauncherBuildShowsTheTipAndItsClickOpensTheDownloadPage()
    {
        // The first run only logs in and quits. Its purpose is to save the update span, which the
        // second run then uses.
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "APP_CHECK_UPDATE_SPAN", "1");
        AppRun.SetExtConfig(dir, "open_reporter", "1");
        using (AppRun first = new AppRun(dir))
        {
            Assert.True(first.WaitFor("GuestLoginButton: shown"), string.Join("\n", first.Lines));
            first.Send(Guest);
            Assert.True(first.WaitFor("Canvas/MenuUI/title/username"), string.Join("\n", first.Lines));
            Assert.True(first.Quit());
        }
        // the span read from extconfig.json is in PlayerPrefs now: the timer of this run uses it
        using (AppRun app = new AppRun(dir))
        {
            Assert.True(app.WaitFor("Canvas/MenuUI/buttom/versionButton/tip: shown"), string.Join("\n", app.Lines));
            Assert.True(app.WaitFor("app CheckUpdate"));
            app.Send("click Canvas/MenuUI/buttom/versionButton");
            string page = "UniWebView url = http://cdn.bucket.example/webview/download/index.html?2&android";
            Assert.True(app.WaitFor(page), string.Join("\n", app.Lines));
            app.Quit();
            // checks repeat, the click opens the page once
            Assert.Single(app.Lines, l => l.Contains(page));
        }
        // an upgrade shipping the CDN's build: its supportConfig.json is read after the controller's
        // Start, and the checks compare with that build: no tip
        string support = Path.Combine(dir, "StreamingAssets", "supportConfig.json");
        // Lifts the shipped build from 1 to 2 so the local build equals the one the checks compare
        // with.
        File.WriteAllText(support, File.ReadAllText(support).Replace("\"build\": 1", "\"build\": 2"));
        using (AppRun app = new AppRun(dir))
        {
            Assert.True(app.WaitFor("Canvas/MenuUI/title/username"), string.Join("\n", app.Lines));
            // Only checks after the bookshelf appeared are counted. At least three must pass
            // within 20 s before the missing tip counts as proof.
            int shelf = app.Lines.Length;
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            while (app.Lines.Skip(shelf).Count(l => l.Contains("app CheckUpdate")) < 3 && DateTime.UtcNow < end) System.Threading.Thread.Sleep(100);
            Assert.True(app.Lines.Skip(shelf).Count(l => l.Contains("app CheckUpdate")) >= 3, string.Join("\n", app.Lines));
            Assert.DoesNotContain(app.Lines, l => l.Contains("versionButton/tip: shown"));
        }
    }

    // Help and QA panels open from the menu; copy and call reach the phone.
    [Fact]
    public void HelpAndQaPanelsOpenAndCopyAndCallReachThePhone()
    {
        string dir = AppRun.NewDir();
        // Values are written as JSON strings, which is why they carry their own quotes. The copy
        // and call actions must pass them on unchanged.
        AppRun.SetExtConfig(dir, "QA_QQ", "\"12345\"");
        AppRun.SetExtConfig(dir, "QA_TEL", "\"400-000-0000\"");
        AppRun.SetExtConfig(dir, "open_reporter", "1");
        using (AppRun app = new AppRun(dir))
        {
            Assert.True(app.WaitFor("GuestLoginButton: shown"), string.Join("\n", app.Lines));
            app.Send(Guest);
            Assert.True(app.WaitFor("Canvas/MenuUI/buttom/versionButton: text"), string.Join("\n", app.Lines));
            app.Send("click Canvas/MenuUI/content/userdomain/helpButton");
            Assert.True(app.WaitFor("Canvas/HelpPanelUI: shown"), string.Join("\n", app.Lines));
            app.Send("click Canvas/MenuUI/content/userdomain/QAButton");
            Assert.True(app.WaitFor("Canvas/QAPanelUI: shown"), string.Join("\n", app.Lines));
            app.Send("click Canvas/QAPanelUI/CopyButton");
            Assert.True(app.WaitFor("Android: CopyText(12345)"), string.Join("\n", app.Lines));
            app.Send("click Canvas/QAPanelUI/CallButton");
            Assert.True(app.WaitFor("Android: CallPhone(400-000-0000)"), string.Join("\n", app.Lines));
        }
    }

    // The switch stores the setting for the user, on carrier data too.
    [Fact]
    public void WifiOnlySwitchStoresTheSettingForTheUser()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "open_reporter", "1");
        // STANDIN_NET_TYPE 1 puts this process on carrier data.
        using (AppRun app = new AppRun(dir, null, "STANDIN_NET_TYPE", "1"))
        {
            Assert.True(app.WaitFor("GuestLoginButton: shown"), string.Join("\n", app.Lines));
            app.Send(Guest);
            // the switch's start position is saved once: on, the user controllers' default
            Assert.True(app.WaitFor("isonleywifi  setting = guestONLYWIFI"), string.Join("\n", app.Lines));
            app.Send("click Canvas/OnlyWiFiDown");
            int seen = 0;
            // A second save line must appear after the click; the first came from the login. seen
            // keeps the last count for the failure message.
            Assert.True(FrameWait(() => (seen = app.Lines.Count(l => l.Contains("isonleywifi  setting = guestONLYWIFI"))) >= 2), "switch not saved " + seen);
            Assert.True(app.Quit());
        }
        // Spaces are stripped so the checks do not depend on how the JSON is formatted.
        string prefs = Prefs(dir).Replace(" ", "");
        // the tap turned it off
        Assert.Contains("\"OnlyWiFiDown\":0", prefs);
        Assert.Contains("\"guestONLYWIFI\":0", prefs);
    }

    /// <summary>
    /// Polls wall-clock time every 100 ms instead of driving frames. It is used for another process
    /// or for server state that FrameLoop does not advance. One last check runs after the deadline.
    /// </summary>
    static bool FrameWait(Func<bool> done, int seconds = 20)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < end) { if (done()) return true; System.Threading.Thread.Sleep(100); }
        return done();
    }

    // Turning the switch on while on carrier data pauses the app that is downloading, not the others.
    [Fact]
    public void WifiOnlyOnCarrierDataPausesTheDownloadingApp()
    {
        InBrowserScene();
        // Kept so finally can restore the variable for later tests.
        string net = Environment.GetEnvironmentVariable("STANDIN_NET_TYPE");
        var pause = new Probe(OpCode.CMD_Cloudappdatastatepause);
        try
        {
            var apps = new List<AppInfoBean>
            {
                new AppInfoBean { Cid = "carrier-down", Cname = "down", Url = World.ServerUrl + "/vercache" },
                new AppInfoBean { Cid = "carrier-idle", Cname = "idle", Url = World.ServerUrl + "/vercache" },
            };
            MessageCenter.Instance.SendMsg(new ObjectMessage(OpCode.CMD_Cloudappdataregisterimportapps, apps));
            // the download of carrier-down begins, as the panel's DownButton starts it
            MessageCenter.Instance.SendMsg(new StringMessage(MsgID.SUBAPPADDSUBBEAN, "carrier-down"));
            FrameLoop.RunFrames(3);

            // With net type 2, turning the switch on must pause nothing.
            Environment.SetEnvironmentVariable("STANDIN_NET_TYPE", "2");
            MessageCenter.Instance.SendMsg(new ObjectMessage(MsgID.SAVEPLAYERPREFS, new PlayerPrefsBean("OnlyWiFiDown", 1)));
            Assert.Empty(pause.heard);

            Environment.SetEnvironmentVariable("STANDIN_NET_TYPE", "1");
            MessageCenter.Instance.SendMsg(new ObjectMessage(MsgID.SAVEPLAYERPREFS, new PlayerPrefsBean("OnlyWiFiDown", 1)));
            // With net type 1, exactly the downloading app is paused, not carrier-idle.
            Assert.Equal(new[] { "carrier-down" }, pause.heard.Select(m => ((StringMessage)m).value));
        }
        finally
        {
            pause.Stop();
            Environment.SetEnvironmentVariable("STANDIN_NET_TYPE", net);
            // Both apps are removed so later bookshelf tests do not see them.
            MessageCenter.Instance.SendMsg(new StringMessage(OpCode.CMD_Cloudappdataremoveapp, "carrier-down"));
            MessageCenter.Instance.SendMsg(new StringMessage(OpCode.CMD_Cloudappdataremoveapp, "carrier-idle"));
            FrameLoop.RunFrames(5);
        }
    }

    // The phone reporting carrier data pauses the downloading app of a Wi-Fi-only user.
    [Fact]
    public void CarrierNetworkReportPausesTheDownloadOfAWifiOnlyUser()
    {
        InBrowserScene();
        // The report is handled for a logged-in user, so a guest is logged in when no userbean
        // exists yet.
        if (new DataBase("userbean").Value == null)
        {
            // a guest logs in (the message the guest button sends)
            MessageCenter.Instance.SendMsg(new IntegerMessage(24004, (int)UserType.GuestUser));
            Assert.True(FrameLoop.RunUntil(() => new DataBase("userbean").Value != null && SceneManager.GetActiveScene().name == "BrowserSceneugui", 20));
            FrameLoop.RunFrames(5);
        }
        var pause = new Probe(OpCode.CMD_Cloudappdatastatepause);
        try
        {
            MessageCenter.Instance.SendMsg(new ObjectMessage(OpCode.CMD_Cloudappdataregisterimportapps,
                new List<AppInfoBean> { new AppInfoBean { Cid = "reported-down", Cname = "down", Url = World.ServerUrl + "/vercache" } }));
            MessageCenter.Instance.SendMsg(new StringMessage(MsgID.SUBAPPADDSUBBEAN, "reported-down"));
            MessageCenter.Instance.SendMsg(new ObjectMessage(MsgID.SAVEPLAYERPREFS, new PlayerPrefsBean("OnlyWiFiDown", 1)));
            Assert.Empty(pause.heard);
            // Calls the native network callback directly with "1", so the pause must be sent
            // during this call.
            GameObject.Find("NativeDataController").GetComponent<NativeDataController>().receiveNativeNetWorkState("1");
            Assert.Contains(pause.heard, m => ((StringMessage)m).value == "reported-down");
        }
        finally
        {
            pause.Stop();
            // The switch is turned back off and the app removed, so later tests start without
            // them.
            MessageCenter.Instance.SendMsg(new ObjectMessage(MsgID.SAVEPLAYERPREFS, new PlayerPrefsBean("OnlyWiFiDown", 0)));
            MessageCenter.Instance.SendMsg(new StringMessage(OpCode.CMD_Cloudappdataremoveapp, "reported-down"));
            FrameLoop.RunFrames(5);
        }
    }

    // A scene wanting another orientation prompts until the device is turned, then the canvas refits.
    [Fact]
    public void OtherOrientationPromptsUntilTurnedThenTheCanvasRefits()
    {
        InBrowserScene();
        var seen = new Probe(MessageConst.MSG_UI_UPDATEORIENTATION, 15025, 21002);
        try
        {
            // Same scene, but asking for LandscapeRight while the device is still portrait.
            var scene = new SceneBean { name = "BrowserSceneugui", screenOrientation = ScreenOrientation.LandscapeRight };
            MessageCenter.Instance.SendMsg(new ObjectMessage(MessageConst.CMD_SWITCH_SCENE_BEGIN, scene));
            // the loaded scene's panel prompts
            Assert.True(FrameLoop.RunUntil(() => seen.heard.Count > 0 && GameObject.Find("Canvas/ScreenOrientationPanelUI") != null
                && Group("Canvas/ScreenOrientationPanelUI").alpha == 1, 20), "heard " + string.Join(",", seen.heard.Select(m => m.msgID)));
            Assert.EndsWith(" 切换横屏", GameObject.Find("Canvas/ScreenOrientationPanelUI/Text").GetComponent<Text>().text);
            // After 20 more frames the prompt must still be fully shown. Only the orientation
            // message may have been heard: no load (15025) or activation (21002) happens before
            // the turn.
            FrameLoop.RunFrames(20);
            Assert.Equal(1, Group("Canvas/ScreenOrientationPanelUI").alpha);
            Assert.Equal(new ushort[] { MessageConst.MSG_UI_UPDATEORIENTATION }, seen.heard.Select(m => m.msgID));

            Assert.True(StandInInput.Execute("rotate LandscapeRight"));
            // The turn lets the load and activation through, then the prompt fades to 0.
            Assert.True(FrameLoop.RunUntil(() => seen.heard.Any(m => m.msgID == 21002), 10));
            Assert.Contains(seen.heard, m => m.msgID == 15025);
            FrameLoop.RunFrames(2);
            Assert.Equal(0, Group("Canvas/ScreenOrientationPanelUI").alpha);
            var canvas = GameObject.Find("Canvas");
            // The scaler's match must be refitted from the value CanvasUIBehaviour holds.
            Assert.Equal(canvas.GetComponent<CanvasUIBehaviour>().matchWidth, canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
        }
        finally
        {
            seen.Stop();
            // back to the portrait bookshelf, forced: no prompt
            var back = new SceneBean { name = "BrowserSceneugui", screenOrientation = ScreenOrientation.Portrait, forceScreenOrientation = true };
            MessageCenter.Instance.SendMsg(new ObjectMessage(MessageConst.CMD_SWITCH_SCENE_BEGIN, back));
            FrameLoop.RunUntil(() => Screen.orientation == ScreenOrientation.Portrait && GameObject.Find("Canvas/DialogTipUI") != null, 20);
            FrameLoop.RunFrames(10);
        }
    }

    // Through the AR scene, the error from the environment: camera refused shows the
    // permission panel, whose SettingButton opens the settings and quits; any other init error the
    // restart dialog, whose button quits.
    [Fact]
    public void ArInitErrorsShowThePermissionPanelOrTheRestartDialogAndQuit()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "open_reporter", "1");
        using (AppRun app = new AppRun(dir, null, "STANDIN_AR_ERROR", "INIT_NO_CAMERA_ACCESS"))
        {
            // Logs in and installs the sample book; the same directory is reused by the second run
            // below.
            OpenUpdateDeleteJobTests.LogInAndInstall(app);
            app.Send("click Canvas/SubAppPanelCtrl/bottom/StartButton");
            Assert.True(app.WaitFor("Canvas/AuthPanelUI: shown"), string.Join("\n", app.Lines));
            System.Threading.Thread.Sleep(500);
            app.Send("click Canvas/AuthPanelUI/buttom/SettingButton");
            Assert.True(app.WaitFor("Application.Quit"), string.Join("\n", app.Lines));
            Assert.Contains(app.Lines, l => l.Contains("Android: openAuthSetting()"));
            Assert.DoesNotContain(app.Lines, l => l.Contains("Canvas/DialogTipUI: shown"));
        }
        // The second run uses the same directory, so the book is already installed and is opened
        // from its shelf tile.
        using (AppRun app = new AppRun(dir, null, "STANDIN_AR_ERROR", "INIT_LICENSE_ERROR_INVALID_KEY"))
        {
            const string Tile = "Canvas/SubAppUI/Viewport/content/subappui(Clone)";
            Assert.True(app.WaitFor(Tile + "/name: text = \"Sample AR Book\""), string.Join("\n", app.Lines));
            app.Send("click " + Tile);
            Assert.True(app.WaitFor("Canvas/SubAppPanelCtrl/bottom/StartButton: shown"), string.Join("\n", app.Lines));
            app.Send("click Canvas/SubAppPanelCtrl/bottom/StartButton");
            // The restart dialog is recognised by its message text. The permission panel must not
            // appear for this error.
            Assert.True(app.WaitFor("Canvas/DialogTipUI/div/errormsg: text = \"AR功能出错啦，请重启应用\""), string.Join("\n", app.Lines));
            System.Threading.Thread.Sleep(500);
            app.Send("click Canvas/DialogTipUI/div/YesButton");
            Assert.True(app.WaitFor("Application.Quit"), string.Join("\n", app.Lines));
            Assert.DoesNotContain(app.Lines, l => l.Contains("Canvas/AuthPanelUI: shown"));
        }
    }

    // From a book's own script, which hands CountManager its own functions: on start a share
    // count and a download count reach the server, and the download's function runs the usage
    // record chain, which adds the session's minute to the server's total and sends the progress
    // file's value; the first back key's share count, sent while the server is down, is cached;
    // the second back key's uploadSaveCountInfo sends it again once the server is back.
    [Fact]
    public void BookScriptsCountsReachTheServerOrAreCachedAndSentAgain()
    {
        // start sends a share-video count and a download count. When the download callback's msg
        // is empty, it fetches user info, counts time since began, and updates user info after the
        // progress is read. update counts Escape key-ups: the first sends a share-image count, the
        // second calls uploadSaveCountInfo.
        const string script = @"local presses = 0
local counts = CS.CountManager.Instance
function start()
    counts:updateShareVideoCount(nil)
    local book = CS.SubAppBean()
    book.appid = 'counted-book'
    local began = CS.UnityEngine.Time.time
    counts:updateAppDownloadCount(book, function(msg)
        if msg ~= '' then return end
        counts:getAppUserInfo(function(msg)
            counts:countUsedTime(began)
            counts:countUserProgress(function() counts:updateAppUserInfo() end)
        end)
    end)
end
function update()
    if CS.UnityEngine.Input.GetKeyUp(CS.UnityEngine.KeyCode.Escape) then
        presses = presses + 1
        if presses == 1 then counts:updateShareImgCount(nil) else counts:uploadSaveCountInfo() end
    end
end";
        // The archive is opened with leaveOpen so the stream can still be read after the archive
        // is disposed and its end written.
        var bundle = new MemoryStream();
        using (var zip = new System.IO.Compression.ZipArchive(bundle, System.IO.Compression.ZipArchiveMode.Create, true))
        using (var lua = new StreamWriter(zip.CreateEntry("main.lua.txt").Open()))
            lua.Write(script);
        string dir = AppRun.NewDir();
        // The app's SQLite database, where unsent counts are kept in countcache.
        string db = Path.Combine(dir, "run", "persistent", "ARBrowser3");
        Directory.CreateDirectory(Path.Combine(dir, "run", "persistent", "vercache", "_android"));
        // The progress file read by the usage chain; its 0.75 is the useProgress expected below.
        File.WriteAllText(Path.Combine(dir, "run", "persistent", "vercache", "_android", "temp.txt"), "0.75\n");
        Func<int> cached = () => { using (var c = new SQLite.SQLiteConnection(db)) return c.ExecuteScalar<int>("select count(*) from countcache where tag like 'uploadShareImgCount%'"); };
        // A counter that was never hit reads as 0.
        Func<Microsoft.AspNetCore.Builder.WebApplication, string, int> counter = (server, name) => (int?)StandInServer.StateOf(server).Read("counters")[name] ?? 0;
        using (var cdn = new UpdateJobTests.Cdn())
        {
            // Version 1 is published with the three files, with xlua.bundle replaced by the script
            // archive built above.
            cdn.Publish("vercache", 1, ("scene.unity3d", File.ReadAllBytes(UpdateJobTests.SampleFile("scene.unity3d"))),
                ("xlua.bundle", bundle.ToArray()), ("data.7z", File.ReadAllBytes(UpdateJobTests.SampleFile("data.7z"))));
            string url = cdn.Url;
            StandInState state = StandInServer.StateOf(cdn.Server);
            using (AppRun app = new AppRun(dir, url))
            {
                OpenUpdateDeleteJobTests.LogInAndInstall(app);
                // The usage key is built from the single user the server holds after the guest
                // login.
                string usage = "heph/" + state.Read("users").Single().Key + "/";
                // Seeds the record so the totals can be traced: a usedTime of 5 plus the session's
                // minute must give 6, and useProgress must become the file's 0.75.
                state.Update("usage", doc => doc[usage] = new System.Text.Json.Nodes.JsonObject { ["usedTime"] = "5", ["useProgress"] = "0.5" });
                app.Send("click Canvas/SubAppPanelCtrl/bottom/StartButton");
                Assert.True(app.WaitFor("[screen] MainController: shown"), string.Join("\n", app.Lines));
                Assert.True(FrameWait(() => counter(cdn.Server, "share/heph/1") == 1), string.Join("\n", app.Lines));
                Assert.True(FrameWait(() => counter(cdn.Server, "down_count/heph/counted-book") == 1), string.Join("\n", app.Lines));
                Assert.True(FrameWait(() => state.Read("usage")[usage]?["lastUseTime"] != null), string.Join("\n", app.Lines));
                var record = state.Read("usage")[usage];
                Assert.Equal(("6", "0.75"), (record["usedTime"].ToString(), record["useProgress"].ToString()));

                // With the server stopped, the first Escape's share count cannot be sent and must
                // end up as one cached row.
                cdn.Server.StopAsync().Wait();
                app.Send("key Escape");
                Assert.True(FrameWait(() => cached() == 1), string.Join("\n", app.Lines));

                // Restarted on the same URL and root, so the app reaches it unchanged. The second
                // Escape must deliver the count and empty the cache.
                var again = StandInServer.Start(url, null, cdn.Root);
                try
                {
                    app.Send("key Escape");
                    Assert.True(FrameWait(() => counter(again, "share/heph/0") == 1 && cached() == 0), string.Join("\n", app.Lines));
                }
                finally { again.StopAsync().Wait(); }
            }
        }
    }

    // A net-band failure of the app lists gets the custom tip (id -870986).
    [Fact]
    public void AppListFailureGetsTheCustomTip()
    {
        World.Boot();
        var tip = new Probe(15005, 15004, MessageConst.MSG_UI_SHOW_CANCEL);
        try
        {
            // A net error whose entry names message 9014, the app-list request.
            var e = new MessageException("list failed") { errorentry = new ErrorHandleEntry { errormsg = new MessageBase(9014) } };
            MessageCenter.Instance.SendMsg(new ObjectMessage(MsgIDs.ERROR_CENTER_HANDLENET_ERROR, e));
            // Single shows neither the standard tip (15004) nor the cancel message was sent, only
            // 15005 with the custom id.
            MessageBase shown = Assert.Single(tip.heard);
            Assert.Equal(15005, shown.msgID);
            Assert.Equal(-870986, ((TipsBean)((ObjectMessage)shown).value).id);
        }
        finally { tip.Stop(); }
    }

    // A data-band exception (a listener throwing) reaches the error centre and its dialog.
    [Fact]
    public void ListenerExceptionInTheDataBandReachesTheErrorDialog()
    {
        World.Boot();
        // Registers a listener that throws on 18199, so sending that id through DataManager raises
        // the exception in the data band.
        var thrower = new Thrower(18199);
        var tip = new Probe(15004, 15005, MessageConst.MSG_UI_SHOW_CANCEL, 12007);
        try
        {
            DataManager.Instance.SendMsg(new MessageBase(18199));
            Assert.Contains(tip.heard, m => m.msgID == 12007);
            // The last message heard must be the standard tip carrying the system error text.
            MessageBase shown = tip.heard.Last();
            Assert.Equal(15004, shown.msgID);
            Assert.Equal(TipString.errors.SYSTEM_ERROR, ((TipsBean)((ObjectMessage)shown).value).message);
        }
        finally
        {
            tip.Stop();
            // Thrower is not a Probe, so it is unregistered here by hand.
            MessageCenter.Instance.UnRegisterMessage(thrower, 18199);
            var group = GameObject.Find("Canvas/DialogTipUI")?.GetComponent<CanvasGroup>();
            FrameLoop.RunFrames(10);
            // A dialog still taking clicks is closed, so later tests open their tips from rest.
            if (group != null && group.blocksRaycasts) { group.GetComponent<DialogTipUI>().close(true); FrameLoop.RunUntil(() => !group.blocksRaycasts, 5); }
        }
    }

    /// <summary>
    /// Always throws a MessageException whose errorentry carries the incoming message as errormsg.
    /// </summary>
    class Thrower : IMessageListener
    {
        public Thrower(ushort id) { MessageCenter.Instance.RegisterMessage(this, id); }
        public bool HandleMessage(MessageBase msg)
        {
            throw new MessageException("thrown") { errorentry = new ErrorHandleEntry { errormsg = msg } };
        }
        /// <summary>
        /// Priority 0, below the probes' 1000, which MessagePriority returns for every Probe.
        /// </summary>
        public int MessagePriority() { return 0; }
    }

    // The log file is uploaded and its record added.
    [Fact]
    public void LogFileIsUploadedAndItsRecordAdded()
    {
        InBrowserScene();
        StandInState state = StandInServer.StateOf(World.Server);
        // Lines in the server's logs.jsonl, or 0 before any log has been written.
        int logs() => File.Exists(Path.Combine(state.StateDir, "logs.jsonl")) ? File.ReadAllLines(Path.Combine(state.StateDir, "logs.jsonl")).Length : 0;
        int before = logs();
        bool hadUser = new DataBase("userbean").Value != null;
        // A user record is added only when none exists, and only that added record is removed in
        // finally.
        if (!hadUser) DataManager.Instance.RegisterData("userbean", new UserInfoBean { unionid = "log-user", type = 1 });
        string path = Path.Combine(Application.temporaryCachePath, "logupload.log");
        File.WriteAllText(path, "a log line\n");
        try
        {
            CountManager.Instance.uploadLogFile(path);
            Assert.True(FrameLoop.RunUntil(() => logs() == before + 1, 10));
            string last = File.ReadAllLines(Path.Combine(state.StateDir, "logs.jsonl")).Last();
            // The new record must carry the mid "heph".
            Assert.Contains("\"mid\":\"heph\"", last);
        }
        finally
        {
            if (!hadUser) DataManager.Instance.UnRegisterData("userbean");
        }
    }

    // Pay and restore end unpaid; IOS_UNLOCK stays unset.
    [Fact]
    public void PayAndRestoreEndUnpaid()
    {
        World.Boot();
        // Deleted first so HasKey reflects only what the pay and restore below do.
        PlayerPrefs.DeleteKey("IOS_UNLOCK");
        MessageCenter.Instance.SendMsg(new StringMessage(MessageConst.CMD_IOS_PAY_IAP, ExtConfig.IOS_FREE_PRODUCT_ID));
        MessageCenter.Instance.SendMsg(new MessageBase(MessageConst.CMD_IOS_PAY_IAP_RESTORE));
        // Gives any frame-driven purchase handling time to run before the key is checked.
        FrameLoop.RunFrames(10);
        Assert.False(PlayerPrefs.HasKey("IOS_UNLOCK"));
    }
}
