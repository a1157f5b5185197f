using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// A sub-app's download and install driven through the detail panel's buttons,
// as the user does, on the bookshelf after a guest log-in. Each test serves its own copy of the
// sample book under a new id from a second server stand-in.
public class DownloadJobTests
{
    const string Panel = "Canvas/SubAppPanelCtrl";
    const string Down = Panel + "/bottom/downmodel/";

    static SubAppPanelCtrl PanelCtrl { get { return GameObject.Find(Panel).GetComponent<SubAppPanelCtrl>(); } }
    static string Cache(string appid) { return Path.Combine(Application.persistentDataPath, "vercache", appid + "_android"); }
    static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

    static string SampleFile(string name)
    {
        return Path.Combine(World.RepoRoot, "stubs", "Server", "data", "cdn", "vercache", "10001_android", name);
    }

    static void OnBookshelf()
    {
        World.Boot();
        World.Assert(FrameLoop.RunUntil(World.SceneSettled, 20), "a scene load does not end");
        // a guest logs in (the message the guest button sends; another test may have left the
        // login scene): the panel's checks read the user's Wi-Fi-only setting
        if (SceneManager.GetActiveScene().name != "BrowserSceneugui" || new DataBase("userbean").Value == null)
            MessageCenter.Instance.SendMsg(new IntegerMessage(24004, (int)UserType.GuestUser));
        // the bookshelf's controller active: its ask for the stored books (18082) replaces the
        // records, so a book is listed after it
        World.Assert(FrameLoop.RunUntil(() => new DataBase("userbean").Value != null && SceneManager.GetActiveScene().name == "BrowserSceneugui"
            && World.SceneSettled(), 20), "no bookshelf");
        FrameLoop.RunFrames(5);
    }

    // A CDN holding the sample book under appid (the files of 10001), served by a second server
    // stand-in that all http(s) goes to while the action runs (the archive unpacks to 10001_android,
    // so the id is the sample's). skip: a file listed but not served ("ver" for the version list).
    // big: the size of an extra file video.bin, downloaded in ranges of Chunk bytes.
    static void WithBook(string appid, Action<string> run, string skip = null, int big = 0)
    {
        World.Configure();
        string root = Path.Combine(World.Root, "cdn-" + Guid.NewGuid().ToString("N"));
        string dir = Path.Combine(root, "vercache", appid + "_android");
        Directory.CreateDirectory(dir);
        World.CopyDir(Path.Combine(Path.GetDirectoryName(SampleFile("x")), "..", "10001_config"), Path.Combine(root, "vercache", appid + "_config"));
        string ver = "Ver:1|FileCount:3\n";
        if (big > 0)
        {
            var bytes = new byte[big];
            new System.Random(7).NextBytes(bytes);
            File.WriteAllBytes(Path.Combine(dir, "video.bin"), bytes);
            ver = "Ver:1|FileCount:4\nvideo.bin|" + big + "\n";
        }
        foreach (string name in new[] { "scene.unity3d", "xlua.bundle", "data.7z" })
        {
            if (name != skip) File.Copy(SampleFile(name), Path.Combine(dir, name));
            ver += name + "|" + new FileInfo(SampleFile(name)).Length + "\n";
        }
        string verfile = Path.Combine(root, "vercache", appid + "_android.ver.txt");
        File.WriteAllText(skip == "ver" ? verfile + ".later" : verfile, ver);
        var server = StandInServer.Start("http://127.0.0.1:0", null, root);
        string before = StandInHttp.Base;
        int chunk = WebConfig.STREAM_RES_MINSIZE;
        StandInHttp.Base = server.Urls.First();
        Clean(appid);
        try { run(root); }
        finally
        {
            Clean(appid);
            WebConfig.STREAM_RES_MINSIZE = chunk;
            StandInHttp.Base = before;
            server.StopAsync().Wait();
        }
    }

    const int Chunk = 8 * 1024;

    // DownButton pressed, the panel in its download state; files over Chunk bytes go in ranges
    // (set here: the app's http config, read again on the bookshelf, sets 2 MB)
    static void ClickDown()
    {
        WebConfig.STREAM_RES_MINSIZE = Chunk;
        StandInInput.Execute("click " + Panel + "/bottom/DownButton");
        Assert.True(InState(SubAppPanelTranID.download, 5), "no download: " + PanelCtrl.getCurState()
            + ", tip: " + Text("Canvas/DialogTipUI/div/errortitle"));
    }

    // the download's copy of video.bin (its length grows as ranges are saved)
    static long Partial(string appid)
    {
        foreach (string dir in new[] { "vercache", "vercache_temp" })
        {
            string f = Path.Combine(Application.persistentDataPath, dir, appid + "_android", "video.bin");
            if (File.Exists(f)) return new FileInfo(f).Length;
        }
        return -1;
    }

    static string PartialPath(string appid)
    {
        return Path.Combine(Application.persistentDataPath, "vercache", appid + "_android", "video.bin");
    }

    // the panel in its download state with video.bin part-way down (each range is saved as it
    // arrives)
    static void DownloadUntilPartway(string appid, int big)
    {
        ClickDown();
        Assert.True(FrameLoop.RunUntil(() => Partial(appid) >= 4 * Chunk && Partial(appid) < big / 2
            && Text(Down + "progresssize").StartsWith("已下载"), 30), "video.bin is not part-way: " + Partial(appid));
    }

    // The book listed (the import list feeds the data controller as the portal's list does), its
    // record fetched and its tile tapped's message sent: the panel opens on it. A url that is not
    // http(s) is read from disk, as a guest's books are.
    static SubAppBean OpenBook(string appid, string url = "http://cdn.example/vercache")
    {
        OnBookshelf();
        var info = new AppInfoBean { Cid = appid, Cname = "Book " + appid, Url = url, Has = true };
        MessageCenter.Instance.SendMsg(new ObjectMessage(OpCode.CMD_Cloudappdataregisterimportapps, new List<AppInfoBean> { info }));
        SubAppBean bean = null;
        MessageCenter.Instance.SendMsg(new EventMessage(QUAROVEL.MsgIDs.GET_SUB_APP, objs => bean = objs[0] as SubAppBean, appid));
        World.Assert(bean != null, "the book is not listed");
        MessageCenter.Instance.SendMsg(new ObjectMessage(MessageConst.MSG_UI_OPEN_SUBAPP, bean));
        World.Assert(FrameLoop.RunUntil(() => PanelCtrl.getCurState() == (ushort)SubAppPanelTranID.cloud, 10), "the panel is not in the cloud state");
        return bean;
    }

    static void Close()
    {
        StandInInput.Execute("click " + Panel + "/title/backButton");
        FrameLoop.RunFrames(5);
    }

    static bool InState(SubAppPanelTranID id, int seconds = 30)
    {
        return FrameLoop.RunUntil(() => PanelCtrl.getCurState() == (ushort)id, seconds);
    }

    // the book's files, ver cache and config removed (other tests install the sample book too)
    static void Clean(string appid)
    {
        MessageCenter.Instance.SendMsg(new StringMessage(MsgID.DELADDZIPIDNET, appid));
        MessageCenter.Instance.SendMsg(new StringMessage(MsgID.CANCELDOWNTASK, appid));
        MessageCenter.Instance.SendMsg(new StringMessage(OpCode.CMD_PacketdataClean, appid));
        // the app's record removed: the bean back to the cloud type
        MessageCenter.Instance.SendMsg(new StringMessage(OpCode.CMD_Cloudappdataremoveapp, appid));
        var panel = GameObject.Find(Panel);
        if (panel != null && PanelCtrl.getCurState() != (ushort)SubAppPanelTranID.close) Close();
    }

    static PacketResConfig ConfigOf(string appid)
    {
        PacketResConfig config = null;
        MessageCenter.Instance.SendMsg(new EventMessage(OpCode.CMD_Packetdatagetpacketconfig, objs => config = objs[0] as PacketResConfig, appid));
        return config;
    }

    // download and unzip
    [Fact]
    public void DownButtonInstallsTheBookAndThePanelEndsLocal()
    {
        WithBook("10001", root =>
        {
            SubAppBean bean = OpenBook("10001");
            // with no network the dialog's 检查设置 opens the phone's network settings
            string net = Environment.GetEnvironmentVariable("STANDIN_NET_TYPE");
            Environment.SetEnvironmentVariable("STANDIN_NET_TYPE", "0");
            try
            {
                StandInInput.Execute("click " + Panel + "/bottom/DownButton");
                Assert.True(FrameLoop.RunUntil(() => Text("Canvas/DialogTipUI/div/errortitle") == "无法连接网络"
                    && GameObject.Find("Canvas/DialogTipUI").GetComponent<CanvasGroup>().blocksRaycasts, 5));
                FrameLoop.RunUntil(() => false, 0.6f); // its 0.4 s slide-in ends
                StandInInput.Execute("click Canvas/DialogTipUI/div/YesButton");
                Assert.Contains(AndroidJavaObject.Calls, c => c.EndsWith(".openNetSetting()"));
            }
            finally { Environment.SetEnvironmentVariable("STANDIN_NET_TYPE", net); }
            var texts = new List<string>();
            ClickDown();
            bool local = FrameLoop.RunUntil(() =>
            {
                string t = Text(Down + "progresssize");
                if (texts.Count == 0 || texts[texts.Count - 1] != t) texts.Add(t);
                return PanelCtrl.getCurState() == (ushort)SubAppPanelTranID.local;
            }, 30);
            Assert.True(local, "the panel did not reach the local state: " + string.Join(" | ", texts));

            string dir = Cache("10001");
            foreach (string name in new[] { "scene.unity3d", "xlua.bundle" })
                Assert.Equal(File.ReadAllBytes(SampleFile(name)), File.ReadAllBytes(Path.Combine(dir, name)));
            // the archive was extracted and deleted, its config read into the packetconfig table
            Assert.True(File.Exists(Path.Combine(dir, "subapp_config.json")));
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "vercache_temp", "10001_android", "data.7z")));
            string[] ver = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "vercache", "10001_android.ver.txt"));
            Assert.Contains("data.7z|" + new FileInfo(SampleFile("data.7z")).Length + "|10", ver);
            Assert.Equal("Sample AR Book", ConfigOf("10001").packetname);
            Assert.Equal(AppType.LOCAL, bean.type);
            Close();
        });
    }

    // progress
    [Fact]
    public void TheSliderAndTextFollowTheOrdersProgress()
    {
        const int big = 512 * 1024;
        WithBook("10001", root =>
        {
            OpenBook("10001");
            ClickDown();
            var slider = GameObject.Find(Down + "downloadProgressBar").GetComponent<Slider>();
            var values = new List<float>();
            bool zip = FrameLoop.RunUntil(() =>
            {
                if (PanelCtrl.getCurState() != (ushort)SubAppPanelTranID.download) return true;
                string t = Text(Down + "progresssize");
                if (t.StartsWith("已下载"))
                {
                    Assert.Equal("已下载" + slider.value.ToString("0.0%"), t);
                    if (values.Count == 0 || values[values.Count - 1] != slider.value) values.Add(slider.value);
                }
                return false;
            }, 30);
            Assert.True(zip);
            // video.bin's 64 ranges move the bar up step by step to its end
            Assert.True(values.Count >= 20, string.Join(" ", values));
            Assert.Equal(values.OrderBy(v => v), values);
            Assert.True(values[values.Count - 1] > 0.99f);
            Assert.True(InState(SubAppPanelTranID.local));
            Close();
        }, big: big);
    }

    // pause and resume
    [Fact]
    public void PauseStopsTheRunnersAndResumeGoesOnFromThePartialFile()
    {
        const int big = 512 * 1024;
        WithBook("10001", root =>
        {
            OpenBook("10001");
            DownloadUntilPartway("10001", big);
            StandInInput.Execute("click " + Down + "pausedownButton");
            Assert.True(InState(SubAppPanelTranID.pendingdownload, 5), "not paused: " + PanelCtrl.getCurState());
            Assert.Equal("等待下载", Text(Down + "progresssize"));
            FrameLoop.RunFrames(20);
            long held = Partial("10001");
            FrameLoop.RunUntil(() => false, 1);
            Assert.Equal(held, Partial("10001"));
            Assert.True(held < big);

            // a mark in the part already down: a resumed download keeps it, a new one would not
            byte[] part = File.ReadAllBytes(PartialPath("10001"));
            part[0] ^= 0xff;
            File.WriteAllBytes(PartialPath("10001"), part);

            StandInInput.Execute("click " + Down + "resumedownButton");
            Assert.True(InState(SubAppPanelTranID.download, 5));
            Assert.True(InState(SubAppPanelTranID.local), "not installed: " + PanelCtrl.getCurState());
            byte[] want = File.ReadAllBytes(Path.Combine(root, "vercache", "10001_android", "video.bin"));
            want[0] ^= 0xff;
            Assert.Equal(want, File.ReadAllBytes(PartialPath("10001")));
            Close();
        }, big: big);
    }

    // stop
    [Fact]
    public void StopEndsTheDownloadAndTheBookCanBeDownloadedAgain()
    {
        const int big = 512 * 1024;
        WithBook("10001", root =>
        {
            SubAppBean bean = OpenBook("10001");
            DownloadUntilPartway("10001", big);
            StandInInput.Execute("click " + Down + "stopdownButton");
            Assert.True(FrameLoop.RunUntil(() => Text("Canvas/DialogTipUI/div/errortitle") == "结束下载?", 5));
            StandInInput.Execute("click Canvas/DialogTipUI/div/YesButton");
            Assert.True(InState(SubAppPanelTranID.cloud, 5), "not back in the cloud state: " + PanelCtrl.getCurState());
            Assert.Equal((int)SubAppDataType.download, bean.type);
            // the runners stopped and the files went with the cache
            FrameLoop.RunUntil(() => false, 1);
            Assert.False(Directory.Exists(Cache("10001")));

            // the stopped order is gone: a new download of the same book is taken
            ClickDown();
            Assert.True(InState(SubAppPanelTranID.local), "not installed: " + PanelCtrl.getCurState());
            Assert.Equal(big, Partial("10001"));
            Close();
        }, big: big);
    }

    // With stream resources off: a file whose length is not the listed size is retried, each
    // try's request dropped with it, and ends in the error state with no exception on the way.
    [Fact]
    public void ALengthOtherThanListedEndsInTheErrorState()
    {
        const int big = 1024 * 1024;
        WithBook("10001", root =>
        {
            string ver = Path.Combine(root, "vercache", "10001_android.ver.txt");
            File.WriteAllText(ver, File.ReadAllText(ver).Replace("video.bin|" + big, "video.bin|" + (big + 1)));
            OpenBook("10001");
            bool stream = WebConfig.SUPPORT_STREAM_RES;
            WebConfig.SUPPORT_STREAM_RES = false;
            string log;
            try
            {
                log = World.Logged(() =>
                {
                    StandInInput.Execute("click " + Panel + "/bottom/DownButton");
                    Assert.True(InState(SubAppPanelTranID.error), "no error state: " + PanelCtrl.getCurState());
                    // the dropped requests' ends
                    FrameLoop.RunUntil(() => false, 1);
                });
            }
            finally
            {
                WebConfig.SUPPORT_STREAM_RES = stream;
            }
            Assert.DoesNotContain("[exception]", log);
            Close();
        }, big: big);
    }

    // When a downloaded file cannot be written (a folder stands at its path): a whole file, a
    // range of a big one and a file read from disk end in the error state, not installed.
    [Fact]
    public void AFileThatCannotBeWrittenEndsInTheErrorState()
    {
        foreach (string name in new[] { "scene.unity3d", "video.bin", "disk:scene.unity3d" })
        {
            WithBook("10001", root =>
            {
                SubAppBean bean = OpenBook("10001", name.StartsWith("disk:") ? Path.Combine(root, "vercache") : "http://cdn.example/vercache");
                Directory.CreateDirectory(Path.Combine(Cache("10001"), name.Replace("disk:", "")));
                ClickDown();
                Assert.True(InState(SubAppPanelTranID.error), name + ": no error state: " + PanelCtrl.getCurState());
                Assert.Equal(AppType.ERRPR, bean.type);
                Close();
            }, big: 64 * 1024);
        }
    }

    // error and retry
    [Fact]
    public void AMissingFileEndsInTheErrorStateAndReplayStartsAgain()
    {
        WithBook("10001", root =>
        {
            SubAppBean bean = OpenBook("10001");
            ClickDown();
            Assert.True(InState(SubAppPanelTranID.error, 30), "no error state: " + PanelCtrl.getCurState());
            Assert.Equal(AppType.ERRPR, bean.type);
            Assert.Equal("发生错误", Text(Down + "progresssize"));
            Assert.Equal(Color.red, GameObject.Find(Down + "downloadProgressBar/FillArea").GetComponent<Image>().color);
            // the error centre's tip for the book (CustomTipsUI, tip id 32944), not the system dialog
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("Canvas/CustomTipsUI").GetComponent<CanvasGroup>().alpha == 1, 5), "no tip");
            Assert.Equal("配置文件下载错误", Text("Canvas/CustomTipsUI/anim/title"));

            // the file is back on the server: replay tears the order down and installs afresh
            string ver = Path.Combine(root, "vercache", "10001_android.ver.txt");
            File.Move(ver + ".later", ver);
            StandInInput.Execute("click " + Down + "replayButton");
            Assert.True(InState(SubAppPanelTranID.download, 5), "replay did not start: " + PanelCtrl.getCurState());
            Assert.True(InState(SubAppPanelTranID.local), "not installed: " + PanelCtrl.getCurState());
            Assert.Equal(AppType.LOCAL, bean.type);
            Close();
        }, skip: "ver");
    }
}
