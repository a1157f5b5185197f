using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The bookshelf: the book list, the test form, a book's details, the shop page and the account page.
public class BookshelfJobTests
{
    const string Tile = "Canvas/SubAppUI/Viewport/content/subappui(Clone)";
    const string Info = "Canvas/SubAppPanelCtrl/viewport/content/info/text/";

    // Waits until a line printed after the first `from` lines contains text.
    static bool WaitAfter(AppRun app, int from, string text, int seconds = 30)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < end)
        {
            if (app.Lines.Skip(from).Any(l => l.Contains(text))) return true;
            Thread.Sleep(100);
        }
        return false;
    }

    // The last show/hide line of an object ("shown" / "hidden"), or null if it was never printed.
    static string LastShowOrHide(AppRun app, string path)
    {
        string line = app.Lines.LastOrDefault(l => l.StartsWith("[screen] " + path + ": shown") || l.StartsWith("[screen] " + path + ": hidden"));
        return line == null ? null : line.Contains(": shown") ? "shown" : "hidden";
    }

    static void GuestLogin(AppRun app)
    {
        Assert.True(app.WaitFor("Canvas/MainLayerUI/Panel/GuestLoginButton: shown"), string.Join("\n", app.Lines));
        app.Send("click Canvas/MainLayerUI/Panel/GuestLoginButton");
    }

    // A guest whose book ids are set in extconfig ("customappid") sees one tile per id, named and
    // pictured from the StreamingAssets folder; a pull down past 200 units asks for the list again.
    [Fact]
    public void GuestBookshelfShowsTheConfiguredBookAndPullToRefreshAsksAgain()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "customappid", "\"10001\"");
        using (AppRun app = new AppRun(dir))
        {
            GuestLogin(app);
            Assert.True(app.WaitFor(Tile + "/name: text = \"Sample AR Book\""), string.Join("\n", app.Lines));
            Assert.True(app.WaitFor(Tile + "/icon: texture = 64x64"), string.Join("\n", app.Lines));

            int before = app.Lines.Length;
            app.Send("drag Canvas/SubAppUI 0 -250");
            Assert.True(WaitAfter(app, before, "Canvas/SubAppUI/refreshport: shown"), string.Join("\n", app.Lines));
            // the list came again: the refresh indicator is put away and the tile's info reloaded
            Assert.True(WaitAfter(app, before, "Canvas/SubAppUI/refreshport: hidden"), string.Join("\n", app.Lines));
            Assert.True(WaitAfter(app, before, Tile + "/icon: texture = 64x64"), string.Join("\n", app.Lines));
            Assert.DoesNotContain(app.Lines, l => l.Contains("subappui(Clone)(Clone)") || l.Contains("Canvas/SubAppUI/Viewport/error: shown"));
        }
    }

    // With ISTEST 1 the form opens on the bookshelf; its submit adds the typed book (from any URL base).
    [Fact]
    public void TestFormAddsTheTypedBook()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "ISTEST", "1");
        AppRun.SetExtConfig(dir, "customappid", "\"\"");
        using (AppRun app = new AppRun(dir))
        {
            GuestLogin(app);
            Assert.True(app.WaitFor("Canvas/CustomSubAppPanelUI: shown"), string.Join("\n", app.Lines));
            // the guest's own list (none configured) has come: the bookshelf has started
            Assert.True(app.WaitFor("Canvas/SubAppUI/Viewport/error: shown"), string.Join("\n", app.Lines));
            app.Send("text Canvas/CustomSubAppPanelUI/list/UriInputField http://cdn.bucket.example/vercache");
            app.Send("text Canvas/CustomSubAppPanelUI/list/SubAppidInputField 10001");
            app.Send("click Canvas/CustomSubAppPanelUI/SubmitButton");
            Assert.True(app.WaitFor(Tile + "/name: text = \"Sample AR Book\""), string.Join("\n", app.Lines));
            Assert.True(app.WaitFor(Tile + "/icon: texture = 64x64"), string.Join("\n", app.Lines));
        }
    }

    // A tap on a guest's tile opens the detail panel with the book's info and preview; a book not
    // installed is in the cloud state: the download button is offered, start and update are not;
    // the download button installs it from the shipped files. The shipped sample book is listed
    // second, so its tile is named and tapped as subappui(Clone)#2.
    [Fact]
    public void TappingATileShowsTheBooksDetailsAndItsDownButtonInstallsIt()
    {
        string dir = AppRun.NewDir();
        string books = Path.Combine(dir, "StreamingAssets", "customsubapp", "vercache");
        World.CopyDir(Path.Combine(books, "10001_config"), Path.Combine(books, "10002_config"));
        File.WriteAllText(Path.Combine(books, "10002_config", "appinfo.txt"), File.ReadAllText(Path.Combine(books, "10001_config", "appinfo.txt")).Replace("Sample AR Book", "Other Book").Replace("1.0.0", ""));
        AppRun.SetExtConfig(dir, "customappid", "\"10002,10001\"");
        using (AppRun app = new AppRun(dir))
        {
            GuestLogin(app);
            Assert.True(app.WaitFor(Tile + "#2/icon: texture = 64x64"), string.Join("\n", app.Lines));
            Assert.True(app.WaitFor(Tile + "#2/name: text = \"Sample AR Book\""), string.Join("\n", app.Lines));
            // the other book's info has a key with no value (appver:), and its lines are read on
            Assert.True(app.WaitFor(Tile + "/name: text = \"Other Book\"", 5), string.Join("\n", app.Lines));
            app.Send("click " + Tile + "#2");
            Assert.True(app.WaitFor("Canvas/SubAppPanelCtrl: shown"), string.Join("\n", app.Lines));
            string[] expected =
            {
                Info + "SubApptitle: text = \"Sample AR Book\"", Info + "subappversion: text = \"1.0.0\"",
                Info + "subappsize: text = \"1.2MB\"", Info + "subappreleaseid: text = \"书号:ISBN 000-0-00-000000-0\"",
                Info + "subappreleasedate: text = \"出版时间:2020-01-01\"", Info + "subappauthorname: text = \"作者:Stand-in Press\"",
                "Canvas/SubAppPanelCtrl/viewport/content/insScrollView/Viewport/intruduction: text = \"A small sample AR book",
                "Canvas/SubAppPanelCtrl/viewport/content/info/icon: texture = 64x64",
                "Canvas/SubAppPanelCtrl/preview/list/SteamDataImage(Clone): texture = 64x64",
            };
            foreach (string e in expected) Assert.True(app.WaitFor(e, 5), e + "\n" + string.Join("\n", app.Lines));
            Thread.Sleep(1000);
            Assert.NotEqual("hidden", LastShowOrHide(app, "Canvas/SubAppPanelCtrl/bottom/DownButton"));
            Assert.Equal("hidden", LastShowOrHide(app, "Canvas/SubAppPanelCtrl/bottom/StartButton"));
            Assert.Equal("hidden", LastShowOrHide(app, "Canvas/SubAppPanelCtrl/bottom/UpdateButton"));
            app.Send("click Canvas/SubAppPanelCtrl/bottom/DownButton");
            Assert.True(app.WaitFor("Canvas/SubAppPanelCtrl/bottom/StartButton: shown"), string.Join("\n", app.Lines));
        }
    }

    // The account tab: the user's name, the avatar loaded from its URL and the version label.
    [Fact]
    public void AccountTabShowsNameAvatarAndVersion()
    {
        using (AppRun app = new AppRun())
        {
            GuestLogin(app);
            Assert.True(app.WaitFor("Canvas/MenuUI/title/username: text = \"职路伴读\""), string.Join("\n", app.Lines));
            app.Send("click Canvas/BrowserMainPanelUI/bottomPanel/SettingButton");
            Assert.True(app.WaitFor("Canvas/BrowserMainPanelUI/titlePanel/text: text = \"我的账号\""), string.Join("\n", app.Lines));
            Assert.True(app.WaitFor("Canvas/MenuUI/title/userimg/img: texture = 64x64"), string.Join("\n", app.Lines));
            Assert.True(app.WaitFor("Canvas/MenuUI/buttom/versionButton: text = \"1.0.0\""), string.Join("\n", app.Lines));
        }
    }

    // The shop tab opens WEBVIEWURL in the web view; the page's "close" message and the tab
    // switched off each close it.
    [Fact]
    public void ShopTabOpensTheShopPageAndItsCloseMessageAndTabOffCloseIt()
    {
        InBookshelf();
        var shop = GameObject.Find("Canvas/BrowserMainPanelUI/bottomPanel/ShopButton").GetComponent<UnityEngine.UI.Toggle>();
        GameObject host = GameObject.Find("Canvas/UniWebViewUI");
        if (shop.isOn) StandInInput.Execute("click Canvas/BrowserMainPanelUI/bottomPanel/ShopButton");
        FrameLoop.RunFrames(2);

        StandInInput.Execute("click Canvas/BrowserMainPanelUI/bottomPanel/ShopButton");
        UniWebView view = host.GetComponent<UniWebView>();
        Assert.NotNull(view);
        Assert.True(FrameLoop.RunUntil(() => view.Shown, 5));
        Assert.Equal(ExtConfig.WEBVIEWURL, view.Url);

        view.RaiseMessage("close");
        Assert.False(view.Shown);

        // off and on again: the page loads again; the tab off closes it
        StandInInput.Execute("click Canvas/BrowserMainPanelUI/bottomPanel/ShopButton");
        StandInInput.Execute("click Canvas/BrowserMainPanelUI/bottomPanel/ShopButton");
        Assert.True(FrameLoop.RunUntil(() => view.Shown, 5));
        StandInInput.Execute("click Canvas/BrowserMainPanelUI/bottomPanel/ShopButton");
        Assert.False(shop.isOn);
        Assert.False(view.Shown);
        FrameLoop.RunFrames(3);
        Assert.False(view.Shown);
    }

    // A shop page the server doesn't have: the web view reports the error, the error panel shows,
    // and its button loads the page again (and fails again).
    [Fact]
    public void ShopPageThatCannotBeLoadedShowsTheErrorPanelWhoseButtonRetries()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "WEBVIEWURL", "\"https://www.baidu.com/no-such-page\"");
        using (AppRun app = new AppRun(dir))
        {
            GuestLogin(app);
            Assert.True(app.WaitFor("Canvas/MenuUI/title/username"), string.Join("\n", app.Lines));
            app.Send("click Canvas/BrowserMainPanelUI/bottomPanel/ShopButton");
            Assert.True(app.WaitFor("Canvas/UniWebViewUI/error: shown"), string.Join("\n", app.Lines));
            int before = app.Lines.Length;
            app.Send("click Canvas/UniWebViewUI/error/Button");
            Assert.True(WaitAfter(app, before, "Canvas/UniWebViewUI/error: hidden"), string.Join("\n", app.Lines));
            Assert.True(WaitAfter(app, before, "Canvas/UniWebViewUI/error: shown"), string.Join("\n", app.Lines));
        }
    }

    static void InBookshelf()
    {
        World.Boot();
        if (SceneManager.GetActiveScene().name == "BrowserSceneugui") return;
        World.Assert(FrameLoop.RunUntil(() => GameObject.Find("Canvas/MainLayerUI/Panel/GuestLoginButton")?.GetComponent<CanvasGroup>().blocksRaycasts == true, 20), "no login");
        StandInInput.Execute("click Canvas/MainLayerUI/Panel/GuestLoginButton");
        World.Assert(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == "BrowserSceneugui", 20), "no bookshelf");
        FrameLoop.RunFrames(5);
    }

    // The list request fails (portal unreachable): the empty list brings up the error panel; once
    // the portal answers, its refresh button fetches the list.
    [Fact]
    public async System.Threading.Tasks.Task FailedListRequestShowsTheErrorPanelWhoseRefreshFetchesTheList()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string url = "http://127.0.0.1:" + port;
        string dir = AppRun.NewDir();
        // the admin channel logs in at once and lists the free books from the portal
        AppRun.SetExtConfig(dir, "channelid", "-1");
        using (AppRun app = new AppRun(dir, url))
        {
            Assert.True(app.WaitFor("Canvas/SubAppUI/Viewport/error: shown"), string.Join("\n", app.Lines));
            Assert.True(app.WaitFor("Canvas/SubAppUI/Viewport/error/errormsg: text = \"不慌~试试刷新界面\""), string.Join("\n", app.Lines));
            Assert.DoesNotContain(app.Lines, l => l.Contains(Tile));

            var server = StandInServer.Start(url);
            try
            {
                app.Send("click Canvas/SubAppUI/Viewport/error/Button");
                Assert.True(app.WaitFor(Tile + "/name: text = \"Sample AR Book\""), string.Join("\n", app.Lines));
                Assert.True(app.WaitFor(Tile + "/icon: texture = 64x64"), string.Join("\n", app.Lines));
                Assert.Equal("hidden", LastShowOrHide(app, "Canvas/SubAppUI/Viewport/error"));
            }
            finally
            {
                app.Quit();
                await server.StopAsync();
            }
        }
    }

    // The local list comes first: a stored book whose packet config is still there gets its tile
    // (even when no other list names it); a stored book whose config is gone is dropped from the store.
    [Fact]
    public void StoredBooksAreListedAndOneWithoutItsConfigIsDropped()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "customappid", "\"\"");
        using (AppRun first = new AppRun(dir))
        {
            GuestLogin(first);
            Assert.True(first.WaitFor("Canvas/SubAppUI/Viewport/error: shown"), string.Join("\n", first.Lines));
            Assert.True(first.Quit());
        }
        string db = System.IO.Path.Combine(dir, "run", "persistent", "ARBrowser3");
        using (var conn = new SQLite.SQLiteConnection(db))
        {
            string insert = "insert into bookinfo (appid,name,type,tag,money,intruduction,isBuy,dlurl) values (?,?,?,?,?,?,?,?)";
            conn.Execute(insert, "10001", "", 1, "&100|1&300|304&400|401", 60, "", 1, "http://cdn.bucket.example/vercache");
            conn.Execute(insert, "20002", "", 1, "&100|1&300|304&400|401", 60, "", 1, "http://cdn.bucket.example/vercache");
            conn.Execute("insert into packetconfig (packetid,packetname,tag,url,scenetemplate,packeticonpath,maxver,minver) values (?,?,?,?,?,?,?,?)",
                "10001", "Sample AR Book", "&300|304", "http://cdn.bucket.example/vercache", "", "", 0, 0);
        }
        using (AppRun app = new AppRun(dir))
        {
            Assert.True(app.WaitFor(Tile + "/name: text = \"Sample AR Book\""), string.Join("\n", app.Lines));
            Assert.True(app.WaitFor(Tile + "/icon: texture = 64x64"), string.Join("\n", app.Lines));
            Assert.True(app.Quit());
            Assert.DoesNotContain(app.Lines, l => l.Contains("Canvas/SubAppUI/Viewport/error: shown"));
        }
        using (var conn = new SQLite.SQLiteConnection(db))
        {
            Assert.Equal(new[] { "10001" }, conn.QueryScalars<string>("select appid from bookinfo order by appid").ToArray());
        }
    }

    // Without a network the error panel's button offers the network settings instead of a refresh,
    // and pressing it puts the refresh back.
    [Fact]
    public void WithoutNetworkTheErrorPanelOffersTheNetworkSettings()
    {
        string dir = AppRun.NewDir();
        AppRun.SetExtConfig(dir, "customappid", "\"\"");
        using (AppRun app = new AppRun(dir, null, "STANDIN_NET_TYPE", "0"))
        {
            GuestLogin(app);
            Assert.True(app.WaitFor("Canvas/SubAppUI/Viewport/error: shown"), string.Join("\n", app.Lines));
            Assert.True(app.WaitFor("Canvas/SubAppUI/Viewport/error/Button: text = \"设置\""), string.Join("\n", app.Lines));
            int before = app.Lines.Length;
            app.Send("click Canvas/SubAppUI/Viewport/error/Button");
            Assert.True(WaitAfter(app, before, "Canvas/SubAppUI/Viewport/error/Button: text = \"刷新\""), string.Join("\n", app.Lines));
        }
    }
}
