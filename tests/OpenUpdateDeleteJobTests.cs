using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// Opening a sub-app, going back, deleting it and Lua in a sub-app, through the program's UI and its
// open path.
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

    // Open, Lua and back on the sample book: its scene bundle's ARBook holds an inactive
    // MainController whose XLuaBehaviour runs main.lua from xlua.bundle; the AR camera's start
    // activates it, and the script goes back to the bookshelf on the back key.
    [Fact]
    public void StartButtonOpensTheBookWhoseScriptGoesBackOnEscape()
    {
        using (AppRun app = new AppRun())
        {
            LogInAndInstall(app);
            app.Send("click Canvas/SubAppPanelCtrl/bottom/StartButton");
            Assert.True(app.WaitFor("Canvas/LoadingPanel: shown"), Dump(app));
            Assert.True(app.WaitFor("[screen] MainController: shown"), Dump(app));
            // the loading panel closes once the template is merged and the AR camera started (15087)
            Assert.True(FrameLoopWait(() => { var l = app.Lines; return IndexOf(l, "Canvas/LoadingPanel: hidden", IndexOf(l, "MainController: shown")) > 0; }), Dump(app));
            int opened = app.Lines.Length;
            app.Send("key Escape");
            Assert.True(FrameLoopWait(() => IndexOf(app.Lines, Tile + "/name: text = \"Sample AR Book\"", opened) > 0), Dump(app));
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
}
