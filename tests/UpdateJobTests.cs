using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Xunit;

// An installed book's update, found by the update check on the timer, shown in
// the update panel and downloaded by its UpdateButton; a book too old for the app is reinstalled.
// The program runs as its own process against a CDN copy served by its own server stand-in.
public class UpdateJobTests
{
    const string Tile = "Canvas/SubAppUI/Viewport/content/subappui(Clone)";
    const string Update = "Canvas/UpdatePanelUI";

    static string Dump(AppRun app) { return string.Join("\n", app.Lines); }

    // Waits for a line holding text printed after the first `from` lines.
    static bool WaitAfter(AppRun app, int from, string text, int seconds = 60)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (true)
        {
            if (app.Lines.Skip(from).Any(l => l.Contains(text))) return true;
            if (DateTime.UtcNow > end) return false;
            System.Threading.Thread.Sleep(100);
        }
    }

    // The update panel's UpdateButton pressed (after its 0.3 s slide-in): the panel downloads,
    // then ends local with StartButton shown.
    static void PressUpdateUntilInstalled(AppRun app)
    {
        System.Threading.Thread.Sleep(500);
        int clicked = app.Lines.Length;
        app.Send("click " + Update + "/bottom/UpdateButton");
        Assert.True(WaitAfter(app, clicked, "Canvas/SubAppPanelCtrl/bottom/downmodel: shown"), Dump(app));
        Assert.True(WaitAfter(app, clicked, "Canvas/SubAppPanelCtrl/bottom/StartButton: shown"), Dump(app));
    }

    internal static string SampleFile(string name)
    {
        return Path.Combine(World.RepoRoot, "stubs", "Server", "data", "cdn", "vercache", "10001_android", name);
    }

    // A copy of the stand-in's CDN (book 10001, version 1), served with the stand-in's portal.
    internal sealed class Cdn : IDisposable
    {
        public readonly string Root;
        public readonly WebApplication Server;
        public string Url { get { return Server.Urls.First(); } }

        public Cdn()
        {
            World.Configure();
            Root = Path.Combine(World.Root, "cdn-" + Guid.NewGuid().ToString("N"));
            World.CopyDir(Path.Combine(World.RepoRoot, "stubs", "Server", "data", "cdn"), Root);
            Server = StandInServer.Start("http://127.0.0.1:0", null, Root);
        }

        // Writes <tree>/10001_android.ver.txt listing the files (name, content) at version ver.
        public void Publish(string tree, int ver, params (string name, byte[] data)[] files)
        {
            string dir = Path.Combine(Root, tree, "10001_android");
            Directory.CreateDirectory(dir);
            string list = "Ver:" + ver + "|FileCount:" + files.Length + "\n";
            foreach (var f in files)
            {
                File.WriteAllBytes(Path.Combine(dir, f.name), f.data);
                list += f.name + "|" + f.data.Length + "\n";
            }
            File.WriteAllText(Path.Combine(Root, tree, "10001_android.ver.txt"), list);
        }

        public void Dispose() { Server.StopAsync().Wait(); }
    }

    static string Persistent(string dir) { return Path.Combine(dir, "run", "persistent"); }
    static string Files(string dir) { return Path.Combine(Persistent(dir), "vercache", "10001_android"); }
    static string VerFile(string dir) { return Path.Combine(Persistent(dir), "vercache", "10001_android.ver.txt"); }

    // The book installed in a run of its own (WeChat log-in, DownButton).
    static void LogInAndInstall(string dir, string url)
    {
        using (AppRun app = new AppRun(dir, url))
        {
            OpenUpdateDeleteJobTests.LogInAndInstall(app);
            Assert.True(app.Quit());
        }
        Assert.True(File.Exists(Path.Combine(Files(dir), "scene.unity3d")));
    }

    // The book installed in one run; version 2 published under update_vercache; the next start
    // reads the installed list (6019 at 18014), the timer's check finds version 2 (18019: tag
    // 302), the tile and panel enter their update state and the update panel shows the release
    // note; its UpdateButton starts the update's order: the new files land in the book's folder.
    [Fact]
    public void UpdateButtonDownloadsTheNewVersionShownWithItsReleaseNote()
    {
        using (Cdn cdn = new Cdn())
        {
            string dir = AppRun.NewDir();
            AppRun.SetExtConfig(dir, "open_reporter", "1");
            LogInAndInstall(dir, cdn.Url);
            byte[] scene = File.ReadAllBytes(SampleFile("scene.unity3d"));
            byte[] extra = System.Text.Encoding.UTF8.GetBytes("page 2 of the new version");
            cdn.Publish("update_vercache", 2, ("scene.unity3d", scene), ("extra.txt", extra));

            using (AppRun app = new AppRun(dir, cdn.Url))
            {
                Assert.True(app.WaitFor(Tile + "/name: text = \"Sample AR Book\""), Dump(app));
                Assert.True(app.WaitFor("下载同步", 30), Dump(app));
                app.Send("click " + Tile);
                Assert.True(app.WaitFor(Update + ": shown"), Dump(app));
                Assert.True(app.WaitFor(Update + "/content/insScrollView/Viewport/intruduction: text = \"Version 1.0.1: sample update note."), Dump(app));
                PressUpdateUntilInstalled(app);
                Assert.True(app.Quit());
            }
            Assert.Equal(extra, File.ReadAllBytes(Path.Combine(Files(dir), "extra.txt")));
            // the release note is cached under its file name
            Assert.StartsWith("Version 1.0.1", File.ReadAllText(Path.Combine(Persistent(dir), "res_cache", "streamdata", "10001", "relese_note.txt")));
            string[] list = File.ReadAllLines(VerFile(dir));
            Assert.StartsWith("Ver:2|", list[0]);
            Assert.All(list.Skip(1), l => Assert.EndsWith("|10", l));
            Directory.Delete(dir, true);
        }
    }

    // A book whose minver is below the app's VERSION: the timer tags it 302 without a check, the
    // update panel says it is too old, and its UpdateButton deletes the copy and installs the
    // book again from the app version's tree.
    [Fact]
    public void BookTooOldForTheAppIsReinstalledByUpdateButton()
    {
        using (Cdn cdn = new Cdn())
        {
            string dir = AppRun.NewDir();
            AppRun.SetExtConfig(dir, "open_reporter", "1");
            LogInAndInstall(dir, cdn.Url);
            // the app moves to VERSION 2; the book's installed config says minver 1, and the CDN's
            // tree for app VERSION 2 (vercache_2, where the portal's vercache urls now point)
            // lists version 2 of the book with a config for minver 2
            AppRun.SetExtConfig(dir, "VERSION", "\"2\"");
            World.CopyDir(Path.Combine(cdn.Root, "vercache", "10001_config"), Path.Combine(cdn.Root, "vercache_2", "10001_config"));
            byte[] config = System.Text.Encoding.UTF8.GetBytes("{\"appid\": \"10001\", \"appname\": \"Sample AR Book\", \"template\": \"ARBook\", \"icon\": \"appicon.png\", \"maxver\": 2, \"minver\": 2}");
            cdn.Publish("vercache_2", 2, ("scene.unity3d", File.ReadAllBytes(SampleFile("scene.unity3d"))),
                ("xlua.bundle", File.ReadAllBytes(SampleFile("xlua.bundle"))), ("subapp_config.json", config));

            using (AppRun app = new AppRun(dir, cdn.Url))
            {
                Assert.True(app.WaitFor(Tile + "/name: text = \"Sample AR Book\""), Dump(app));
                Assert.True(app.WaitFor("Subapp CheckUpdate", 30), Dump(app));
                app.Send("click " + Tile);
                Assert.True(app.WaitFor("Canvas/SubAppPanelCtrl/bottom/UpdateButton: shown"), Dump(app));
                Assert.True(app.WaitFor(Update + "/content/insScrollView/Viewport/intruduction: text = \"子应用版本过旧，请更新到最新版本后使用\""), Dump(app));
                PressUpdateUntilInstalled(app);
                Assert.True(app.Quit());
            }
            Assert.Equal(config, File.ReadAllBytes(Path.Combine(Files(dir), "subapp_config.json")));
            string[] list = File.ReadAllLines(VerFile(dir));
            Assert.Equal("Ver:2|FileCount:3", list[0]);
            Assert.DoesNotContain(list, l => l.StartsWith("data.7z"));
            Directory.Delete(dir, true);
        }
    }

    // An update found in one run and downloaded in the next: the saved list keeps the new files
    // marked need-update and the config keeps tag 302, so after a restart the update panel opens
    // at once and its UpdateButton starts the order rebuilt from that list.
    [Fact]
    public void UpdateFoundBeforeARestartIsDownloadedAfterIt()
    {
        using (Cdn cdn = new Cdn())
        {
            string dir = AppRun.NewDir();
            AppRun.SetExtConfig(dir, "open_reporter", "1");
            LogInAndInstall(dir, cdn.Url);
            byte[] extra = System.Text.Encoding.UTF8.GetBytes("page 2 of the new version");
            cdn.Publish("update_vercache", 2, ("scene.unity3d", File.ReadAllBytes(SampleFile("scene.unity3d"))), ("extra.txt", extra));
            using (AppRun app = new AppRun(dir, cdn.Url))
            {
                Assert.True(app.WaitFor("下载同步", 30), Dump(app));
                Assert.True(app.Quit());
            }
            Assert.False(File.Exists(Path.Combine(Files(dir), "extra.txt")));

            using (AppRun app = new AppRun(dir, cdn.Url))
            {
                // the book keeps tag 302, so the timer does not check it again; the user opens it
                // once the bookshelf has settled (the tile's info order is done: one order per book)
                Assert.True(app.WaitFor("Subapp CheckUpdate", 30), Dump(app));
                app.Send("click " + Tile);
                Assert.True(app.WaitFor(Update + "/content/insScrollView/Viewport/intruduction: text = \"Version 1.0.1: sample update note."), Dump(app));
                PressUpdateUntilInstalled(app);
                Assert.True(app.Quit());
            }
            Assert.Equal(extra, File.ReadAllBytes(Path.Combine(Files(dir), "extra.txt")));
            Assert.All(File.ReadAllLines(VerFile(dir)).Skip(1), l => Assert.EndsWith("|10", l));
            Directory.Delete(dir, true);
        }
    }
}
