using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Issue 7, jobs part 2: J16 open, J17 back, J19 delete and J31 Lua in a sub-app, through the
// program's UI and its open path.
public class OpenUpdateDeleteJobTests
{
    const string Tile = "Canvas/SubAppUI/Viewport/content/subappui(Clone)";

    static string Dump(AppRun app) { return string.Join("\n", app.Lines); }

    // WeChat log-in lists the portal's book 10001; the detail panel's DownButton installs it.
    internal static void LogInAndInstall(AppRun app)
    {
        Assert.True(app.WaitFor("Canvas/MainLayerUI/Panel/WXLoginButton: shown"), Dump(app));
        app.Send("click Canvas/MainLayerUI/Panel/WXLoginButton");
        Assert.True(app.WaitFor(Tile + "/name: text = \"Sample AR Book\""), Dump(app));
        app.Send("click " + Tile);
        Assert.True(app.WaitFor("Canvas/SubAppPanelCtrl: shown"), Dump(app));
        app.Send("click Canvas/SubAppPanelCtrl/bottom/DownButton");
        Assert.True(app.WaitFor("Canvas/SubAppPanelCtrl/bottom/StartButton: shown", 60), Dump(app));
    }

    static int IndexOf(string[] lines, string text, int from = 0)
    {
        for (int i = from; i < lines.Length; i++) if (lines[i].Contains(text)) return i;
        return -1;
    }

    [Fact]
    public void StartButtonOpensTheInstalledBookInTheArScene()
    {
        using (AppRun app = new AppRun())
        {
            LogInAndInstall(app);
            app.Send("click Canvas/SubAppPanelCtrl/bottom/StartButton");
            Assert.True(app.WaitFor("Canvas/LoadingPanel: shown"), Dump(app));
            // the loading panel closes once the template is merged and the AR camera started (15087)
            Assert.True(FrameLoopWait(() => { var l = app.Lines; return IndexOf(l, "Canvas/LoadingPanel: hidden", IndexOf(l, "Canvas/LoadingPanel: shown")) > 0; }), Dump(app));
            Assert.DoesNotContain(app.Lines, l => l.Contains("Exception"));
        }
    }

    static bool FrameLoopWait(Func<bool> condition, int seconds = 30)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < end) { if (condition()) return true; System.Threading.Thread.Sleep(100); }
        return condition();
    }

    [Fact]
    public void LongPressDeleteRemovesTheInstalledBook()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "open_reporter", "1");
        using (AppRun app = new AppRun(dir))
        {
            LogInAndInstall(app);
            Assert.True(app.Quit());
        }
        string persistent = Path.Combine(dir, "run", "persistent");
        string files = Path.Combine(persistent, "vercache", "10001_android");
        string ver = Path.Combine(persistent, "vercache", "10001_android.ver.txt");
        Assert.True(File.Exists(Path.Combine(files, "scene.unity3d")));
        Assert.True(File.Exists(ver));
        using (AppRun app = new AppRun(dir))
        {
            Assert.True(app.WaitFor(Tile + "/name: text = \"Sample AR Book\""), Dump(app));
            // held past 0.8 s: every installed tile and the title bar enter delete mode (15036)
            app.Send("press " + Tile + " 1.2");
            Assert.True(app.WaitFor("Canvas/BrowserMainPanelUI/titlePanel/text: text = \"删除\""), Dump(app));
            int mark = app.Lines.Length;
            bool After(string text)
            {
                bool seen = FrameLoopWait(() => IndexOf(app.Lines, text, mark) >= 0);
                mark = IndexOf(app.Lines, text, mark) + 1;
                return seen;
            }
            app.Send("click " + Tile + "/delmodel");
            Assert.True(After("Canvas/DialogTipUI/div/errortitle: text = \"卸载子应用？\""), Dump(app));
            // taps land after the 0.4 s slide-in (a close asked before it ends is ignored); 取消 closes it
            Thread.Sleep(1000);
            app.Send("click Canvas/DialogTipUI/div/NoButton");
            Assert.True(After("Canvas/DialogTipUI: hidden"), Dump(app));
            // asked again, then cancelled and asked once more at once: the dialog raised while the
            // cancelled one closes is shown after that close and takes the tap
            app.Send("click " + Tile + "/delmodel");
            Assert.True(After("Canvas/DialogTipUI: shown"), Dump(app));
            Thread.Sleep(1000);
            app.Send("click Canvas/DialogTipUI/div/NoButton");
            app.Send("click " + Tile + "/delmodel");
            Assert.True(After("Canvas/DialogTipUI: hidden"), Dump(app));
            Assert.True(After("Canvas/DialogTipUI: shown"), Dump(app));
            Thread.Sleep(1000);
            app.Send("click Canvas/DialogTipUI/div/YesButton");
            // the tile leaves the delete state for cloud (its delete button hides); 删除 closes the dialog
            Assert.True(After(Tile + "/delmodel: hidden"), Dump(app));
            Assert.True(After("Canvas/DialogTipUI: hidden"), Dump(app));
            Assert.True(app.Quit());
            Assert.DoesNotContain(app.Lines, l => l.StartsWith("[error]"));
        }
        Assert.False(Directory.Exists(files));
        Assert.False(File.Exists(ver));
        using (var db = new SQLite.SQLiteConnection(Path.Combine(persistent, "ARBrowser3")))
        {
            Assert.Equal(0, db.ExecuteScalar<int>("select count(*) from bookinfo where appid = ?", "10001"));
            Assert.Equal(0, db.ExecuteScalar<int>("select count(*) from packetconfig where packetid = ?", "10001"));
        }
    }

    // J31 and J17 in the program's world: the sub-app's scene (its bundle's ARBook) holds an
    // inactive MainController with an XLuaBehaviour; opening the book (the StartButton's
    // ADINSTALLZIP) loads xlua.bundle, activates MainController, and the bundle's main.lua runs in
    // the behaviour's environment. A sub-app script then calls the loader's Back.
    [Fact]
    public void OpenedBookRunsItsBundleScriptAndItsScriptGoesBack()
    {
        World.Boot();
        XLuaBehaviour behaviour = null;
        SceneManager.RegisterBuilder("ARBook", () =>
        {
            var main = new GameObject("MainController");
            main.SetActive(false);
            behaviour = main.AddComponent<XLuaBehaviour>();
            behaviour.luaScript = new TextAsset("greeting = 'built in'") { name = "main.lua" };
        });
        var xlua = GameObject.Find("XluaHotfixCtrl").GetComponent<XluaHotfixCtrl>();
        string before = SceneManager.GetActiveScene().name;
        try
        {
            xlua.Dispose();
            PacketResConfig config = ConfigOf("10001");
            // installed once its subapp_config.json is read (18020 fills the template in)
            Func<bool> installed = () => File.Exists(Config.appidToSceneFile("10001")) && !string.IsNullOrEmpty(ConfigOf("10001")?.scenetemplate);
            if (!installed())
            {
                var bean = new SubAppBean { appid = "10001", name = "Sample AR Book", dlurl = "http://cdn.example/vercache" };
                MessageCenter.Instance.SendMsg(new ObjectMessage(MsgID.ADDZIPIDNET, bean));
                Assert.True(FrameLoop.RunUntil(installed, 60), "10001 was not installed");
                FrameLoop.RunFrames(5);
                config = ConfigOf("10001");
            }
            MessageCenter.Instance.SendMsg(new ObjectMessage(MsgID.ADINSTALLZIP, config));
            Assert.True(FrameLoop.RunUntil(() => behaviour != null && behaviour.scriptEnv != null, 30), "MainController was not activated: " + SceneManager.GetActiveScene().name + " builder ran " + (behaviour != null) + " config " + (config == null ? "null" : config.packetid + " " + config.scenetemplate));
            Assert.Equal("ExtendScene", SceneManager.GetActiveScene().name);
            Assert.Equal("hello from MainController", behaviour.scriptEnv.Get<string>("greeting"));
            Assert.Same(xlua, behaviour.scriptEnv.Get<XluaHotfixCtrl>("_Global"));
            Assert.NotNull(GameObject.Find("StandardCube(Clone)") ?? GameObject.Find("StandardCube"));

            string lua = Path.Combine(Application.persistentDataPath, "lua", "back.lua");
            XLuaLoader loader = XLuaLoader.Instance;
            loader.luaScripts["back"] = new TextAsset("loader:Back()") { name = "back.lua" };
            loader.Path = lua;
            loader.require();
            // back in the portrait bookshelf, turned at once (forced): the load has finished
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == "BrowserSceneugui" && Screen.orientation == ScreenOrientation.Portrait, 30), "the script did not go back");
        }
        finally
        {
            SceneManager.RegisterBuilder("ARBook", () => { });
            xlua.Dispose();
            if (before != SceneManager.GetActiveScene().name && !string.IsNullOrEmpty(before))
            {
                MessageCenter.Instance.SendMsg(new ObjectMessage(27014, new SceneBean(before, SceneType.inbulid)));
                FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == before, 20);
            }
        }
    }

    static PacketResConfig ConfigOf(string appid)
    {
        PacketResConfig config = null;
        MessageCenter.Instance.SendMsg(new EventMessage((ushort)OpCode.CMD_Packetdatagetpacketconfig,
            objs => config = objs[0] as PacketResConfig, appid));
        return config;
    }
}
