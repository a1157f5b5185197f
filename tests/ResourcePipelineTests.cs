/*
 * Drives the resource pipeline end to end through MessageCenter messages, covering boot config
 * loading, sub-app installs with ranged downloads, stream data orders, download errors, update
 * tagging and hotfix Lua loading. Each test boots World, registers Probe listeners on the ids it
 * expects and sends the triggering message. It then pumps FrameLoop until a condition holds or a
 * limit passes. Tests that need remote files build a temporary CDN folder and serve it through
 * WithCdn, which restores StandInHttp.Base and stdout afterwards. Static settings such as
 * WebConfig.STREAM_RES_MINSIZE are changed only inside try/finally blocks that put the old value
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using QUAROVEL;
using UnityEngine;
using Xunit;

// Resources, orders, downloads, unzip and Lua, driven through the messages the program sends.
public class ResourcePipelineTests
{
    /// <summary>
    /// Static so it outlives the per-test class instance xUnit creates. It is created only on a run
    /// where the configs have not loaded yet, so it is registered before World.Boot sends the
    /// boot's order on 18005. It is never stopped, so it stays registered for the rest of the
    /// process.
    /// </summary>
    static Probe bootProbe;

    /// <summary>
    /// Builds the minimal SubAppBean that ADDZIPIDNET takes: the appid, a display name built from
    /// it ("Book 10001"), and the base URL under which the tests place
    /// &lt;appid&gt;_android.ver.txt and the &lt;appid&gt;_android folder.
    /// </summary>
    static SubAppBean Bean(string appid, string dlurl)
    {
        var bean = new SubAppBean();
        bean.appid = appid;
        bean.name = "Book " + appid;
        bean.dlurl = dlurl;
        return bean;
    }

    /// <summary>
    /// Reads a packet's config through a callback message. The result is non-null only if a handler
    /// invokes the callback before SendMsg returns; otherwise config is still null when returned.
    /// </summary>
    static PacketResConfig ConfigOf(string appid)
    {
        PacketResConfig config = null;
        MessageCenter.Instance.SendMsg(new EventMessage(OpCode.CMD_Packetdatagetpacketconfig,
            objs => config = objs[0] as PacketResConfig, appid));
        return config;
    }

    // A CDN root in a temp folder, served by a second stand-in server that all http(s) goes to
    // while the action runs.
    static void WithCdn(Action<string> build, Action run, StringWriter requests = null)
    {
        // The "N" Guid format gives 32 hex digits with no dashes, so every call gets its own
        // folder and no run reuses another's files.
        string root = Path.Combine(World.Root, "cdn-" + Guid.NewGuid().ToString("N"));
        build(root);
        // Port 0 lets the OS pick a free port, and Urls.First() then gives the address actually
        // bound. Request logging is switched on only when a writer was passed; its lines ("GET
        // /path -> 206") are what the range and retry tests count.
        var server = StandInServer.Start("http://127.0.0.1:0", null, root, null, requests != null);
        // Both the old base and the real stdout are kept so the finally block can put them back
        // even if run throws.
        string before = StandInHttp.Base;
        TextWriter stdout = Console.Out;
        StandInHttp.Base = server.Urls.First();
        // The Synchronized wrapper is used because request lines can be written from several
        // server threads at once, and a bare StringWriter is not thread-safe.
        if (requests != null) Console.SetOut(TextWriter.Synchronized(requests));
        try { run(); }
        finally
        {
            Console.SetOut(stdout);
            StandInHttp.Base = before;
            // Blocks until the server has stopped, so the next test can start its own server
            // without this one still answering.
            server.StopAsync().Wait();
        }
    }

    static void Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    static string SampleFile(string name)
    {
        return Path.Combine(World.RepoRoot, "stubs", "Server", "data", "cdn", "vercache", "10001_android", name);
    }

    [Fact]
    public void BootLoadsTheFourConfigsThroughOneOrder()
    {
        World.Configure();
        // The boot order can only be seen on the run that performs the first boot. Later runs find
        // VERSION already "1", create no probe, and skip the order checks at the end.
        if (ExtConfig.VERSION != "1" && bootProbe == null) bootProbe = new Probe(18005);
        World.Boot();
        Assert.Equal("1", ExtConfig.VERSION);
        Assert.Equal("ARBrowser3", ExtConfig.sqlversion);
        Assert.Equal(15, WebConfig.TIME_OUT);
        if (bootProbe != null && bootProbe.heard.Count > 0)
        {
            // The first message heard carries the order that loaded the configs. Its items are
            // ResloadInfo, expected here in this exact order.
            var order = (OrderBase)((ObjectMessage)bootProbe.heard[0]).value;
            var names = order.needhandleRes.Select(i => ((ResloadInfo)i).resname).ToList();
            Assert.Equal(new[] { "supportConfig", "extconfig", "httpconfig", "errorstr" }, names);
            // Each item's data must hold the text that was read, so an item that was listed but
            // never loaded fails here.
            Assert.All(order.needhandleRes, i => Assert.False(string.IsNullOrEmpty(((ResloadInfo)i).data as string)));
        }
    }

    [Fact]
    public void SubAppInstallsByRangesWithPauseAndResume()
    {
        World.Boot();
        int minsize = WebConfig.STREAM_RES_MINSIZE;
        // Lowered to 16 so the sample files use the ranged path that pause and resume depend on.
        // It is restored in finally because WebConfig is static and shared with every later test.
        WebConfig.STREAM_RES_MINSIZE = 16;
        var probe = new Probe(OpCode.CMD_PacketdataUpdateconfig);
        try
        {
            string cache = Path.Combine(Application.persistentDataPath, "vercache");
            // The archive is written here first and must be gone once installed, as checked below.
            string temp = Path.Combine(Application.persistentDataPath, "vercache_temp", "10001_android", "data.7z");
            MessageCenter.Instance.SendMsg(new ObjectMessage(MsgID.ADDZIPIDNET, Bean("10001", "http://cdn.example/vercache")));

            // pause once the archive is partly there
            Assert.True(FrameLoop.RunUntil(() => File.Exists(temp) && new FileInfo(temp).Length > 0, 20), "the archive download never started");
            MessageCenter.Instance.SendMsg(new StringMessage(MsgID.PAUSEDOWNLOAD, "10001"));
            // The length at pause time must be below the full sample size, or the pause came too
            // late to show anything. After 30 more frames it must be unchanged, so no bytes
            // arrived while paused.
            long paused = new FileInfo(temp).Length;
            Assert.True(paused < new FileInfo(SampleFile("data.7z")).Length, "the archive came in one piece");
            FrameLoop.RunFrames(30);
            Assert.Equal(paused, new FileInfo(temp).Length);

            MessageCenter.Instance.SendMsg(new StringMessage(MsgID.RESUMEDOWNLOAD, "10001"));
            // Reading subapp_config.json marks the end of the install. The 5 extra frames let the
            // last writes finish before the files are compared.
            Assert.True(FrameLoop.RunUntil(() => probe.Has(OpCode.CMD_PacketdataUpdateconfig), 30), "subapp_config.json was not read");
            FrameLoop.RunFrames(5);

            string dir = Path.Combine(cache, "10001_android");
            Assert.Equal(File.ReadAllBytes(SampleFile("scene.unity3d")), File.ReadAllBytes(Path.Combine(dir, "scene.unity3d")));
            Assert.Equal(File.ReadAllBytes(SampleFile("xlua.bundle")), File.ReadAllBytes(Path.Combine(dir, "xlua.bundle")));
            Assert.True(File.Exists(Path.Combine(dir, "subapp_config.json")));
            Assert.False(File.Exists(temp));
            // the ver file is rewritten in the local format: every file downloaded (state 10)
            string[] ver = File.ReadAllLines(Path.Combine(cache, "10001_android.ver.txt"));
            // Example line from the loop below: "scene.unity3d|<sample size>|10".
            Assert.StartsWith("Ver:1|FileCount:3", ver[0]);
            foreach (string name in new[] { "scene.unity3d", "xlua.bundle", "data.7z" })
                Assert.Contains(name + "|" + new FileInfo(SampleFile(name)).Length + "|10", ver);

            PacketResConfig config = ConfigOf("10001");
            Assert.Equal("Sample AR Book", config.packetname);
            Assert.Equal("10001", config.packetid);
        }
        finally
        {
            WebConfig.STREAM_RES_MINSIZE = minsize;
            probe.Stop();
        }
    }

    // A book's info file fetched as stream data (StreamDownOrderCtrl's orders): a pause and a
    // resume at once while the request runs, then a stop while the next one runs; a pause, start
    // or stop of the stopped task (its runner gone) does nothing.
    [Fact]
    public void StreamDataPausedAndResumedFinishesAndAStoppedOneStaysStopped()
    {
        World.Boot();
        var probe = new Probe(MsgIDs.DOWNLOAD_ASSIGN_TASK, MsgIDs.RESDOWNLOAD_ORDER_FINISHED, MsgIDs.STREAMRESDOWNLOAD_DISPOSE_ORDER);
        // 8 MiB of random data keeps the request running while the pause and start arrive. Seed 3
        // makes the bytes the same on every run, so they can be compared after the download.
        byte[] big = new byte[8 * 1024 * 1024];
        new System.Random(3).NextBytes(big);
        // Registers a StreamDataOrder with one StreamInfo item. It then waits until a
        // DOWNLOAD_ASSIGN_TASK carrying a StreamDataTask with this CreatorID is heard, and returns
        // that task. The scan locks heard because the probe can be fed from worker threads.
        StreamDataTask Start(string creator)
        {
            var order = new StreamDataOrder();
            order.CreatorID = creator;
            order.needhandleRes.Add(new ResloadInfo { url = "http://cdn.example/stream/big.bin", resname = "big.bin", type = InfoType.StreamInfo, dataid = creator });
            MessageCenter.Instance.SendMsg(new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, order));
            StreamDataTask task = null;
            Assert.True(FrameLoop.RunUntil(() => { lock (probe.heard) return (task = probe.heard.Select(m => (m as ObjectMessage)?.value as StreamDataTask)
                .FirstOrDefault(t => t != null && t.CreatorID == creator)) != null; }, 5), "the stream order was not taken");
            return task;
        }
        // the order's end: finished (its order) or failed (its creator id)
        ushort[] Ends(string creator)
        {
            // Skips the assign messages and matches either a StringMessage whose value is the
            // creator id (as the dispose sends) or an ObjectMessage whose OrderBase has that
            // CreatorID (as the finish sends).
            lock (probe.heard)
                return probe.heard.Where(m => m.msgID != MsgIDs.DOWNLOAD_ASSIGN_TASK && ((m as StringMessage)?.value ?? ((m as ObjectMessage)?.value as OrderBase)?.CreatorID) == creator)
                    .Select(m => m.msgID).ToArray();
        }
        try
        {
            WithCdn(root =>
            {
                Directory.CreateDirectory(Path.Combine(root, "stream"));
                File.WriteAllBytes(Path.Combine(root, "stream", "big.bin"), big);
            }, () =>
            {
                StreamDataTask paused = Start("stream-10091");
                // Pause and start are sent back to back with no frame in between, so the resume
                // lands while the first request is still running.
                MessageCenter.Instance.SendMsg(new StringMessage(MsgIDs.STREAMRESDOWNLOAD_PAUSE_ORDER, "stream-10091"));
                MessageCenter.Instance.SendMsg(new StringMessage(MsgIDs.STREAMRESDOWNLOAD_START_ORDER, "stream-10091"));
                Assert.True(FrameLoop.RunUntil(() => Ends("stream-10091").Length > 0, 20), "the order did not end");
                // Exactly one end, the finish: no dispose or failure may follow the pause.
                Assert.Equal(new[] { MsgIDs.RESDOWNLOAD_ORDER_FINISHED }, Ends("stream-10091"));
                Assert.True(paused.successful);
                Assert.Equal(big, paused.data);

                StreamDataTask stopped = Start("stream-10092");
                MessageCenter.Instance.SendMsg(new ObjectMessage(OpCode.CMD_DowmloadControllerStopTask, stopped));
                // No frames run between the stop and this check, so the dispose must be sent while
                // the stop is being handled.
                Assert.Equal(new[] { MsgIDs.STREAMRESDOWNLOAD_DISPOSE_ORDER }, Ends("stream-10092"));
                // the stopped request does not finish the task later
                Assert.False(FrameLoop.RunUntil(() => stopped.successful, 3), "the stopped task finished");
                Assert.Null(stopped.data);
                string log = World.Logged(() =>
                {
                    // Pause, start and stop are sent again for the task whose runner is gone. Only
                    // the absence of exception text in the log is checked.
                    foreach (ushort id in new[] { OpCode.CMD_DowmloadControllerPauseTask, OpCode.CMD_DowmloadControllerStartTask, OpCode.CMD_DowmloadControllerStopTask })
                        MessageCenter.Instance.SendMsg(new ObjectMessage(id, stopped));
                });
                Assert.DoesNotContain("Exception", log);
            });
        }
        finally
        {
            probe.Stop();
        }
    }

    // A dispose for a load order that has finished (the boot's configs) or a stream order that
    // never came is ignored.
    [Fact]
    public void ADisposeForAnOrderThatIsGoneDoesNothing()
    {
        World.Boot();
        string log = World.Logged(() =>
        {
            // Both names refer to orders that have already finished or never existed. The test
            // passes as long as nothing logs an exception.
            MessageCenter.Instance.SendMsg(new StringMessage(18060, "BrowserApplicationData"));
            MessageCenter.Instance.SendMsg(new StringMessage(MsgIDs.STREAMRESDOWNLOAD_DISPOSE_ORDER, "stream-10094"));
        });
        Assert.DoesNotContain("Exception", log);
    }

    // The download data kept as chains of orders per creator: deleting all of it deletes and drops
    // every order of a chain, not only its head.
    [Fact]
    public void DeletingAllDownloadDataDropsEveryOrderOfAChain()
    {
        World.Boot();
        var go = new GameObject("DownloadData");
        try
        {
            var data = go.AddComponent<DownloadDataController>();
            // Three orders with the same CreatorID form one chain. Checking each order's
            // needhandleRes, not just the first, proves the whole chain was emptied.
            var orders = new[] { new PacketResDownloadOrder(), new PacketResDownloadOrder(), new PacketResDownloadOrder() };
            foreach (var order in orders)
            {
                order.CreatorID = "10095";
                order.needhandleRes.Add(new PacketResInfo("10095", "scene.unity3d", 186));
                data.RegisterOrder(order);
            }
            data.deleteAlldata();
            Assert.Empty(data.orderTree);
            Assert.All(orders, o => Assert.Empty(o.needhandleRes));
        }
        finally
        {
            // DestroyImmediate removes the object now rather than at a later frame, so the
            // component does not linger into the next test.
            UnityEngine.Object.DestroyImmediate(go);
        }
    }

    // A file fetched in ranges by two parallel parts: each range is asked for once.
    [Fact]
    public void ParallelRangePartsTakeConsecutiveRanges()
    {
        World.Boot();
        int minsize = WebConfig.STREAM_RES_MINSIZE;
        WebConfig.STREAM_RES_MINSIZE = 16;
        var requests = new StringWriter();
        // 68 bytes, that is 4 × 17, with STREAM_RES_MINSIZE at 16 and two parallel parts. The log
        // must show exactly four 206 responses, so no range was fetched twice by the two parts.
        byte[] file = new byte[4 * 17];
        new System.Random(5).NextBytes(file);
        string savepath = Path.Combine(World.Root, "parts-" + Guid.NewGuid().ToString("N"), "file.bin");
        try
        {
            WithCdn(root =>
            {
                Directory.CreateDirectory(Path.Combine(root, "parts"));
                File.WriteAllBytes(Path.Combine(root, "parts", "file.bin"), file);
            }, () =>
            {
                // size must match the real file length, since the ranges are planned from it.
                var task = new HttpDownTask(new ResInfo { url = "http://cdn.example/parts/file.bin", savepath = savepath, size = file.Length, path = "file.bin", dataid = "parts-10093" });
                task.CreatorID = "parts-10093";
                task.numberParallelOperations = 2;
                // The task is assigned first and then begun, as separate messages.
                MessageCenter.Instance.SendMsg(new ObjectMessage(MsgIDs.DOWNLOAD_ASSIGN_TASK, task));
                MessageCenter.Instance.SendMsg(new ObjectMessage(MsgIDs.DOWNLOAD_BEGAIN_TASK, task));
                Assert.True(FrameLoop.RunUntil(() => task.successful, 20), "the download did not finish");
            }, requests);
            Assert.Equal(file, File.ReadAllBytes(savepath));
            Assert.Equal(4, requests.ToString().Split('\n').Count(l => l.StartsWith("GET /parts/file.bin -> 206")));
        }
        finally
        {
            WebConfig.STREAM_RES_MINSIZE = minsize;
        }
    }

    [Fact]
    public void MissingFileEndsInTheDownloadErrorPath()
    {
        World.Boot();
        var probe = new Probe(MsgIDs.DOWNLOAD_ERROR, MsgIDs.ERROR_CENTER_HANDLEDOWNLOAD_ERROR);
        var requests = new StringWriter();
        try
        {
            WithCdn(root =>
            {
                // The ver file lists missing.bin at 50 bytes, but no such file is served, so every
                // request for it gets a 404.
                Write(Path.Combine(root, "vercache", "10002_android.ver.txt"), "Ver:1|FileCount:1\nmissing.bin|50\n");
            }, () =>
            {
                MessageCenter.Instance.SendMsg(new ObjectMessage(MsgID.ADDZIPIDNET, Bean("10002", "http://cdn.example/vercache")));
                Assert.True(FrameLoop.RunUntil(() => probe.Has(MsgIDs.ERROR_CENTER_HANDLEDOWNLOAD_ERROR), 60), "the error centre was not reached");
            }, requests);
            // the first try and the runner's retries, then the error
            int tries = requests.ToString().Split('\n').Count(l => l.StartsWith("GET /vercache/10002_android/missing.bin -> 404"));
            // One first try plus each retry. For example, with DOWNLOAD_RETRIES at 2 there must be
            // three 404 lines.
            Assert.Equal(1 + TaskRunnerFactory.DOWNLOAD_RETRIES, tries);
            // The first DOWNLOAD_ERROR carries the failed DownResTask, whose CreatorID is the
            // appid.
            var task = (DownResTask)((ObjectMessage)probe.heard.First(m => m.msgID == MsgIDs.DOWNLOAD_ERROR)).value;
            Assert.Equal("10002", task.CreatorID);
            // A failed download must leave no partial file in the cache.
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "vercache", "10002_android", "missing.bin")));
        }
        finally
        {
            probe.Stop();
        }
    }

    // An installed book whose list file is gone, or holds no file, on a start: its 6019 reads
    // nothing and hands nothing on.
    [Fact]
    public void InstalledBookWithoutAReadableListStartsNoOrder()
    {
        World.Boot();
        var config = new PacketResConfig();
        config.packetid = "10009";
        config.url = "http://cdn.example/vercache";
        var packetRes = GameObject.Find("PacketResCtrl").GetComponent<PacketResCtrl>();
        var probe = new Probe(OpCode.CMD_DowmloadControllerRegisterOrder);
        try
        {
            // Called directly on the component, so 6019 is handled synchronously. The first call
            // has no ver file at all; the second has one listing zero files.
            packetRes.HandleMessage(new ObjectMessage(6019, config));
            Write(Config.packetidToVerInfoPath("10009"), "Ver:1|FileCount:0\n");
            packetRes.HandleMessage(new ObjectMessage(6019, config));
            Assert.False(probe.Has(OpCode.CMD_DowmloadControllerRegisterOrder));
        }
        finally
        {
            probe.Stop();
            // The ver file is removed so later tests for 10009 start with no list.
            File.Delete(Config.packetidToVerInfoPath("10009"));
        }
    }

    [Fact]
    public void HigherRemoteVersionTagsTheConfigForUpdate()
    {
        World.Boot();
        string config = "{\"appid\":\"10003\",\"appname\":\"Update Book\",\"template\":\"ARBook\",\"icon\":\"\",\"maxver\":1,\"minver\":1}";
        var probe = new Probe(OpCode.CMD_PacketdataNormaladdfile, MsgIDs.STREAMDOWNLOAD_VERCONFIG);
        try
        {
            WithCdn(root =>
            {
                int scene = (int)new FileInfo(SampleFile("scene.unity3d")).Length;
                // Ver sizes are byte counts, so the JSON length comes from its UTF-8 byte count.
                Write(Path.Combine(root, "vercache", "10003_android.ver.txt"),
                    "Ver:1|FileCount:2\nsubapp_config.json|" + Encoding.UTF8.GetByteCount(config) + "\nscene.unity3d|" + scene + "\n");
                Write(Path.Combine(root, "vercache", "10003_android", "subapp_config.json"), config);
                // update_vercache holds Ver:2 against the installed Ver:1, which is what must
                // trigger the tag.
                Directory.CreateDirectory(Path.Combine(root, "update_vercache", "10003_android"));
                File.Copy(SampleFile("scene.unity3d"), Path.Combine(root, "vercache", "10003_android", "scene.unity3d"));
                File.Copy(SampleFile("scene.unity3d"), Path.Combine(root, "update_vercache", "10003_android", "scene.unity3d"));
                Write(Path.Combine(root, "update_vercache", "10003_android.ver.txt"), "Ver:2|FileCount:1\nscene.unity3d|" + scene + "\n");
            }, () =>
            {
                MessageCenter.Instance.SendMsg(new ObjectMessage(MsgID.ADDZIPIDNET, Bean("10003", "http://cdn.example/vercache")));
                Assert.True(FrameLoop.RunUntil(() => probe.Has(OpCode.CMD_PacketdataNormaladdfile), 30), "10003 was not installed");
                FrameLoop.RunFrames(5);
                PacketResConfig installed = ConfigOf("10003");
                Assert.False(installed.Tags.hasType(ResConfigTag.NET_UPDATE));

                var hotfix = GameObject.Find("PacketResHotfixCtrl").GetComponent<PacketResHotfixCtrl>();
                MessageCenter.Instance.SendMsg(new ObjectMessage(MsgIDs.ADD_SUBAPP_TO_UPDATELIST, installed));
                // Calls CheckUpdate with zero delay instead of waiting for its timer. The Invoke
                // runs on a coming frame, which RunUntil drives.
                hotfix.Invoke("CheckUpdate", 0);
                Assert.True(FrameLoop.RunUntil(() => ConfigOf("10003").Tags.hasType(ResConfigTag.NET_UPDATE), 30), "the update tag was not set");
                Assert.True(probe.Has(MsgIDs.STREAMDOWNLOAD_VERCONFIG));
                // the update download waits for the user: drop it
                MessageCenter.Instance.SendMsg(new ObjectMessage(MsgIDs.STOP_SUBAPP_UPDATE_CHECK, installed));
                FrameLoop.RunFrames(2);
                // The update check is stopped and the order for 10003 is disposed, so no download
                // is left running into other tests.
                MessageCenter.Instance.SendMsg(new StringMessage(MsgIDs.RESDOWNLOAD_DISPOSE_ORDER, "10003"));
            });
        }
        finally
        {
            probe.Stop();
        }
    }

    [Fact]
    public void LuaFromTheHotfixBundleRunsInTheBehavioursEnvironment()
    {
        World.Boot();
        string bundle = Config.appidToHotfixFile("10005");
        Directory.CreateDirectory(Path.GetDirectoryName(bundle));
        // Entries alternate between name and text. The old file is deleted first because
        // ZipFile.Open in Create mode throws when the file already exists.
        Action<string[]> writeBundle = scripts =>
        {
            File.Delete(bundle);
            using (var zip = System.IO.Compression.ZipFile.Open(bundle, System.IO.Compression.ZipArchiveMode.Create))
                for (int i = 0; i < scripts.Length; i += 2)
                    using (var lua = new StreamWriter(zip.CreateEntry(scripts[i]).Open()))
                        lua.Write(scripts[i + 1]);
        };
        writeBundle(new[] { "main.lua.txt", "greeting = 'hello from ' .. self.name" });
        var probe = new Probe(MsgIDs.XLUA_HANDLE_ORDER);
        GameObject go = null;
        try
        {
            // 6034 asks for 10005's hotfix; its order must finish with the "10005&xlua" item.
            MessageCenter.Instance.SendMsg(new OrderMessage(6034, "10005", new ushort[0]));
            Assert.True(FrameLoop.RunUntil(() => probe.Has(MsgIDs.XLUA_HANDLE_ORDER), 20), "the xlua order did not finish");
            var order = (OrderBase)((ObjectMessage)probe.heard[0]).value;
            Assert.Equal("10005&xlua", ((XluaLoadInfo)order.needhandleRes[0]).dataid);

            go = new GameObject("Reader");
            // Kept inactive while the component is added and luaScript is set, so Awake runs only
            // on SetActive(true) with the script already in place.
            go.SetActive(false);
            var behaviour = go.AddComponent<XLuaBehaviour>();
            behaviour.luaScript = new TextAsset("greeting = 'built in'") { name = "main.lua" };
            go.SetActive(true);
            Assert.NotNull(behaviour.scriptEnv);
            // "hello from Reader" shows the bundle's main replaced the built-in script and ran
            // with self bound to the behaviour's object.
            Assert.Equal("hello from Reader", behaviour.scriptEnv.Get<string>("greeting"));

            // loaded again while the behaviour holds main: the new bundle's scripts replace and join
            writeBundle(new[] { "main.lua.txt", "greeting = 'updated'", "page.lua.txt", "page = 2" });
            // Cleared so the next wait sees only the second order's message.
            probe.heard.Clear();
            MessageCenter.Instance.SendMsg(new OrderMessage(6034, "10005", new ushort[0]));
            Assert.True(FrameLoop.RunUntil(() => probe.Has(MsgIDs.XLUA_HANDLE_ORDER), 20), "the second xlua order did not finish");
            var scripts = GameObject.Find("XluaHotfixCtrl").GetComponent<XluaHotfixCtrl>().luaScripts;
            Assert.Equal("greeting = 'updated'", scripts["main"].text);
            Assert.True(scripts.ContainsKey("page"));
        }
        finally
        {
            probe.Stop();
            if (go != null) UnityEngine.Object.DestroyImmediate(go);
            var xluaGo = GameObject.Find("XluaHotfixCtrl"); var xlua = xluaGo == null ? null : xluaGo.GetComponent<XluaHotfixCtrl>();
            // Disposed so the hotfix scripts loaded here do not carry over into later tests.
            if (xlua != null) xlua.Dispose();
        }
    }
}
