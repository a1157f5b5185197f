/*
 * Exercises the local store and the portal calls inside the test process once World.Boot has set
 * the program up. It round-trips users, books, packet configs and count-cache rows through
 * DBHelper, and fetches the free app list through MessageCenter and WebHelper.quickRequest. It
 * also makes a count report fail, checks that the report is cached, and replays it with
 * uploadSaveCountInfo. Tests that redirect StandInHttp.Base restore World.ServerUrl in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The local store (DBHelper over the SimpleSQL databases), the portal over HTTP and the count
// reports that are cached when they fail and replayed later.
public class StoreAndHttpTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so World.Boot runs before every test rather than
    /// once per class.
    /// </summary>
    public StoreAndHttpTests()
    {
        World.Boot();
    }

    [Fact]
    public void StartOpensBothDatabases()
    {
        Assert.NotNull(DBHelper.dbManager);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, ExtConfig.sqlversion)));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "ARBrowser2")));
    }

    [Fact]
    public void MergeCopiesTheOldDatabasesBooks()
    {
        // The row goes into the old database only, so finding it through GetSingleAppByAppID
        // afterwards proves mergeDB copied it with its name and isBuy.
        DBHelper.olddbManager.Execute("insert into bookinfo (appid,name,isBuy) values (?,?,?)", "store-old", "Old book", 1);
        try
        {
            DBHelper.mergeDB();
            SubAppBean merged = DBHelper.GetSingleAppByAppID("store-old");
            Assert.NotNull(merged);
            Assert.Equal(("Old book", 1), (merged.name, merged.isBuy));
        }
        finally
        {
            // Cleanup runs even when an assertion fails. It removes the old row, closes
            // olddbManager and deletes the merged copy from the current store.
            DBHelper.olddbManager.Execute("delete from bookinfo where appid=?", "store-old");
            DBHelper.olddbManager.Close();
            DBHelper.DelApp("store-old");
        }
    }

    [Fact]
    public void SavedUserIsTheLastUserOfItsType()
    {
        var user = new UserInfoBean { unionid = "store-user", username = "Reader", type = 2, lasttime = "1700000000", refreshtoken = "rt-1" };
        Assert.True(DBHelper.CreateUserinfo(user));
        try
        {
            // lastuser comes back as 1 though the bean never set it, so the store marks the saved
            // user as the last one. The lookup is by type, so type 1 finds no user here.
            UserInfoBean last = DBHelper.GetLastUser(2);
            Assert.NotNull(last);
            Assert.Equal(("store-user", "Reader", "1700000000", "rt-1", 1), (last.unionid, last.username, last.lasttime, last.refreshtoken, last.lastuser));
            Assert.Null(DBHelper.GetLastUser(1));
        }
        finally { DBHelper.DelUserinfo("store-user"); }
    }

    [Fact]
    public void SavedBookIsReadBackByAppId()
    {
        var book = new SubAppBean { name = "Book", type = 2, money = 5, intruduction = "intro", isBuy = 1, appid = "store-book", dlurl = "http://cdn.example/b" };
        DBHelper.CreateApp(book);
        try
        {
            SubAppBean read = DBHelper.GetSingleAppByAppID("store-book");
            Assert.NotNull(read);
            // read.type is a ushort, so the expected 2 is cast to make the tuple element types
            // match for Assert.Equal.
            Assert.Equal(("Book", (ushort)2, 5, "intro", 1, "http://cdn.example/b"), (read.name, read.type, read.money, read.intruduction, read.isBuy, read.dlurl));
            // The bean's tag was left at its default, and that default must survive the save and
            // read.
            Assert.Equal(book.tag, read.tag);
            Assert.True(DBHelper.GetAppsDic().ContainsKey("store-book"));
        }
        finally { DBHelper.DelApp("store-book"); }
        Assert.Null(DBHelper.GetSingleAppByAppID("store-book"));
    }

    [Fact]
    public void SavedPacketConfigIsReadBack()
    {
        var config = new PacketResConfig { packetid = "store-packet", packetname = "Packet", tag = "1|1", url = "http://cdn.example/p", scenetemplate = "tpl", packeticonpath = "icon.png", maxver = 3, minver = 1 };
        Assert.True(DBHelper.InsertOrReplacePacketConfigInfo(config));
        try
        {
            // The dictionary indexer throws if the insert did not store the key, which fails the
            // test before the field comparison.
            PacketResConfig read = DBHelper.GetPacketsDic()["store-packet"];
            Assert.Equal(("Packet", config.tag, "http://cdn.example/p", "tpl", "icon.png", 3, 1),
                (read.packetname, read.tag, read.url, read.scenetemplate, read.packeticonpath, read.maxver, read.minver));
        }
        finally { DBHelper.DelPacketConfig("store-packet"); }
    }

    [Fact]
    public void CountCacheRowIsSavedReadAndDeleted()
    {
        var cb = new CountBean { tag = "store-count", url = "https://portal.example/api/share/add?", paramsstr = "mid=heph&cid=&type=1", requesttype = 0, errormsg = "connect error" };
        Assert.True(DBHelper.saveCountCache(cb));
        // Single also fails if a second row with this tag is already in the cache.
        CountBean read = DBHelper.getAllCountCache().Single(c => c.tag == "store-count");
        Assert.Equal((cb.url, cb.paramsstr, 0, "connect error"), (read.url, read.paramsstr, read.requesttype, read.errormsg));
        Assert.True(DBHelper.DelCountCache(read));
        Assert.DoesNotContain(DBHelper.getAllCountCache(), c => c.tag == "store-count");
    }

    [Fact]
    public void FreeAppListIsFetchedAndParsed()
    {
        List<AppInfoBean> apps = null;
        // The callback gets the reply as an object. If it is not a List<AppInfoBean>, the cast
        // gives null and the wait below times out.
        MessageCenter.Instance.SendMsg(new NetMessage(MessageConst.CMD_NET_ALL_CONPANY_APP,
            new RequestBean.FreeAppBean { mid = ExtConfig.FREEBUCKET }, list => apps = list as List<AppInfoBean>));
        // RunUntil returns true once apps is set; false means no reply came within the limit.
        Assert.True(FrameLoop.RunUntil(() => apps != null, 10));
        AppInfoBean app = Assert.Single(apps);
        // One app is expected, with the values the server holds for the free bucket; its Url is
        // World.ServerUrl plus /vercache.
        Assert.Equal(("10001", "ganzhi", "Sample AR Book", World.ServerUrl + "/vercache", false), (app.Cid, app.Mid, app.Cname, app.Url, app.Has));
    }

    // The free app list asked for as a form post (the bean's fields) and with the string overload
    // on a get (the string's own properties; its indexer is left out).
    [Fact]
    public void FreeAppListIsFetchedByPostAndByTheStringOverload()
    {
        List<ResponseBean.getFreeUserAppBean> posted = null, got = null;
        WebHelper.quickRequest<RequestBean.FreeAppBean, ResponseBean.getFreeUserAppBean>(new RequestBean.FreeAppBean(),
            WebHelper.RequestType.post, null, WebConfig.getFreeUserApp.rooturl, list => posted = list);
        WebHelper.quickRequest<ResponseBean.getFreeUserAppBean>(ExtConfig.FREEBUCKET, WebHelper.RequestType.get, null,
            WebConfig.getFreeUserApp.rooturl + "?mid=" + ExtConfig.FREEBUCKET + "&", list => got = list);
        Assert.True(FrameLoop.RunUntil(() => posted != null && got != null, 10));
        Assert.Equal("10001", Assert.Single(posted).cid);
        Assert.Equal("10001", Assert.Single(got).cid);
    }

    // A reply that is a JSON array gives one item per element; an error status gives an empty list.
    [Fact]
    public void ArrayReplyGivesItsItemsAndAnErrorStatusAnEmptyList()
    {
        List<ResponseBean.getFreeUserAppBean> items = null, missing = null;
        using (var cdn = new UpdateJobTests.Cdn())
        {
            File.WriteAllText(Path.Combine(cdn.Root, "apps.json"), "[{\"mid\":\"m\",\"cid\":\"a\"},{\"mid\":\"m\",\"cid\":\"b\"}]");
            // While Base points at the Cdn, the cdn.example requests below are expected to be
            // answered from cdn.Root. gone.json is never written, so its request gets an error
            // status.
            StandInHttp.Base = cdn.Url;
            try
            {
                var free = new RequestBean.FreeAppBean();
                WebHelper.quickRequest<RequestBean.FreeAppBean, ResponseBean.getFreeUserAppBean>(free, WebHelper.RequestType.get, null, "http://cdn.example/apps.json?", list => items = list);
                WebHelper.quickRequest<RequestBean.FreeAppBean, ResponseBean.getFreeUserAppBean>(free, WebHelper.RequestType.get, null, "http://cdn.example/gone.json?", list => missing = list);
                Assert.True(FrameLoop.RunUntil(() => items != null && missing != null, 10));
            }
            finally { StandInHttp.Base = World.ServerUrl; }
        }
        Assert.Equal(new[] { "a", "b" }, items.Select(a => a.cid));
        Assert.Empty(missing);
    }

    [Fact]
    public void FailedDownloadCountIsCachedAndReplayed()
    {
        // The key the server's counters use for this book's downloads.
        const string counter = "down_count/heph/store-app";
        var book = new SubAppBean { appid = "store-app" };
        string done = null;
        // Nothing listens on that port, so the upload fails to connect and CountManager saves it
        // to the count cache.
        StandInHttp.Base = "http://127.0.0.1:" + ClosedPort();
        try
        {
            CountManager.Instance.updateAppDownloadCount(book, msg => done = msg);
            Assert.True(FrameLoop.RunUntil(() => done != null, 10));
        }
        finally { StandInHttp.Base = World.ServerUrl; }
        Assert.NotEqual("", done);
        // The cached row is found by its cid parameter, and its tag starts with the name of the
        // failed upload.
        CountBean cached = DBHelper.getAllCountCache().Single(c => c.paramsstr.Contains("cid=store-app&"));
        Assert.StartsWith("uploadAppDownloadCount", cached.tag);

        // Base is back on World.ServerUrl here, so the replay reaches the server. The row is
        // deleted once its upload succeeds, and the server's counter for the book then reads 1.
        CountManager.Instance.uploadSaveCountInfo();
        Assert.True(FrameLoop.RunUntil(() => !DBHelper.getAllCountCache().Any(c => c.tag == cached.tag), 10));
        Assert.Equal(1, (int)StandInServer.StateOf(World.Server).Read("counters")[counter]);
    }

    // A user info reply whose usedTime is a number, not a string: the call ends with the error.
    [Fact]
    public void UserInfoReplyWithANumberForUsedTimeEndsWithTheError()
    {
        // The request needs a registered user. A temporary one is added only when none exists and
        // is removed in finally only in that case.
        bool hadUser = new DataBase("userbean").Value != null;
        if (!hadUser) DataManager.Instance.RegisterData("userbean", new UserInfoBean { unionid = "store-user", type = 1 });
        string answer = null;
        using (var cdn = new UpdateJobTests.Cdn())
        {
            // The reply file sits at the request's path under cdn.Root, and Base ends in /portal,
            // so the portal request is expected to be answered by this file.
            string reply = Path.Combine(cdn.Root, "portal", "api", "weixin", "getOneAppInfo");
            Directory.CreateDirectory(Path.GetDirectoryName(reply));
            File.WriteAllText(reply, "{\"errno\":0,\"data\":{\"usedTime\":5}}");
            StandInHttp.Base = cdn.Url + "/portal";
            try
            {
                CountManager.Instance.getAppUserInfo(msg => answer = msg);
                Assert.True(FrameLoop.RunUntil(() => answer != null, 10));
            }
            finally
            {
                StandInHttp.Base = World.ServerUrl;
                if (!hadUser) DataManager.Instance.UnRegisterData("userbean");
            }
        }
        // answer is non-empty when the call ends with an error.
        Assert.NotEqual("", answer);
    }

    /// <summary>
    /// Port 0 lets the system choose a free port. Stopping the listener leaves nothing listening
    /// there, so connecting to it is refused.
    /// </summary>
    static int ClosedPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
