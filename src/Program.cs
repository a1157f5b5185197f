using System;
using System.IO;
using System.Threading;
using UnityEngine;
using SimpleSQL;

// The start: does what the engine's player does when it launches the boot scene (build index 0).
public static class Program
{
    /// <summary>
    /// Paths and version are set before any project type is touched, because Config reads them in
    /// static initialisers.
    /// </summary>
    public static void Configure(string root)
    {
        Application.persistentDataPath = Path.Combine(root, "run", "persistent");
        Application.temporaryCachePath = Path.Combine(root, "run", "temp");
        Application.dataPath = Path.Combine(root, "run");
        Application.streamingAssetsPath = Path.Combine(root, "StreamingAssets");
        Application.version = "1.0.0";
        Directory.CreateDirectory(Application.persistentDataPath);
        Directory.CreateDirectory(Application.temporaryCachePath);
    }

    /// <summary>
    /// The persistent controllers of the boot scene; each keeps itself alive with ConvertInstance.
    /// </summary>
    public static void Boot()
    {
        // One root holds them all, so controllers that never call ConvertInstance survive scene
        // loads with the rest.
        root = new GameObject("Controllers");
        // Two databases: the working one named by ExtConfig.sqlversion and the one it replaces.
        GameObject data = new GameObject("BrowserDataController");
        data.transform.SetParent(root.transform);
        data.AddComponent<SimpleSQLManager>().workingName = ExtConfig.sqlversion;
        data.AddComponent<SimpleSQLManager>().workingName = "ARBrowser2";
        data.AddComponent<BrowserDataController>();

        Add<OrderDispatchCtrl>();
        Add<ResDownloadCtrl>();
        Add<ResDownloadOrderCtrl>();
        Add<StreamDownOrderCtrl>();
        Add<ResLoadOrderCtrl>();
        Add<ResModifyOrderCtrl>();
        Add<ResourceTaskCtrl>();
        Add<PacketResCtrl>();
        Add<SubAppResCtrl>();
        Add<ApplicationResCtrl>();
        Add<PacketDataController>();
        Add<SubAppDataController>();
        Add<WXUserDataController>();
        Add<GuestUserDataController>();
        Add<AdminUserDataController>();
        Add<NativeDataController>();
        Add<NetWXUserController>();
        Add<NetAppInfoController>();
        Add<ErrorCenterController>();
        Add<AppHotfixCtrl>();
        Add<PacketResHotfixCtrl>();
        Add<XluaHotfixCtrl>();
        Add<IOSIAPCtrl>();
        Add<UserInfoController>();
        Add<BrowserApplicationCtrl>();
    }

    static GameObject root;

    static T Add<T>() where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(root.transform);
        return go.AddComponent<T>();
    }

    public static void Main(string[] args)
    {
        Configure(Directory.GetCurrentDirectory());
        Scenes.Register();
        Boot();
        bool running = true;
        // Standard input is the device's screen and keys: each line is handed to the frame loop.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string command = line;
                FrameLoop.Post(() => { if (!StandInInput.Execute(command)) running = false; });
            }
        });
        reader.IsBackground = true;
        reader.Start();
        while (running && !Application.quitRequested)
        {
            FrameLoop.Tick();
            Thread.Sleep(15);
        }
    }
}
