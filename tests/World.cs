using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;

// One program world for the whole test run: the paths are read once by static initialisers, so
// they are set once, in a temporary folder holding a copy of StreamingAssets; the server
// stand-in runs in-process on a free loopback port and every http(s) request is routed to it.
public static class World
{
    public static string Root;
    public static string RepoRoot;
    public static string ServerUrl;
    public static WebApplication Server;
    static bool booted;

    public static void Configure()
    {
        if (Root != null) return;
        RepoRoot = AppContext.BaseDirectory;
        while (RepoRoot != null && !Directory.Exists(Path.Combine(RepoRoot, "StreamingAssets"))) RepoRoot = Path.GetDirectoryName(RepoRoot);
        // Built with --artifacts-path the binaries sit outside the repo: then the repo is the
        // folder above this source file.
        RepoRoot ??= Path.GetDirectoryName(SourceDir());
        Root = Path.Combine(Path.GetTempPath(), "arbook-tests-" + Guid.NewGuid().ToString("N"));
        CopyDir(Path.Combine(RepoRoot, "StreamingAssets"), Path.Combine(Root, "StreamingAssets"));
        Program.Configure(Root);
        Scenes.Register();
        Server = StandInServer.Start("http://127.0.0.1:0");
        ServerUrl = Server.Urls.First();
        StandInHttp.Base = ServerUrl;
        FrameLoop.TimeStep = 0.1f;
    }

    /// <summary>
    /// Configures and starts the boot scene once, then runs frames until the configs are applied.
    /// </summary>
    public static void Boot()
    {
        Configure();
        if (booted) return;
        booted = true;
        Program.Boot();
        Assert(FrameLoop.RunUntil(() => ExtConfig.VERSION == "1", 20), "the configs were not applied");
        Assert(FrameLoop.RunUntil(SceneSettled, 20), "the start did not reach its first scene");
        FrameLoop.RunFrames(10);
    }

    /// <summary>
    /// No scene load is running and the scene's controller is active (21002, sent after the load
    /// and the turn of the screen): a scene asked for during a load is dropped.
    /// </summary>
    public static bool SceneSettled()
    {
        GameObject app = GameObject.Find("BrowserApplicationCtrl");
        var loading = typeof(BrowserApplicationCtrl).GetField("isloading", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        if (app == null || (bool)loading.GetValue(app.GetComponent<BrowserApplicationCtrl>())) return false;
        foreach (string name in new[] { "MainSceneController", "BrowserSceneController", "ExtendSceneController" })
        {
            GameObject ctrl = GameObject.Find(name);
            if (ctrl != null) return ctrl.GetComponent<SceneControllerBase>().curScene != null;
        }
        return false;
    }

    static string SourceDir([System.Runtime.CompilerServices.CallerFilePath] string file = "")
    {
        return Path.GetDirectoryName(file);
    }

    /// <summary>
    /// Runs the action with the log on (the configs turn it off) and returns what it logged.
    /// </summary>
    public static string Logged(Action action)
    {
        var log = new StringWriter();
        TextWriter stderr = Console.Error;
        bool enabled = Debug.unityLogger.logEnabled;
        Console.SetError(TextWriter.Synchronized(log));
        Debug.unityLogger.logEnabled = true;
        try { action(); }
        finally
        {
            Debug.unityLogger.logEnabled = enabled;
            Console.SetError(stderr);
        }
        return log.ToString();
    }

    public static void Assert(bool condition, string what)
    {
        if (!condition) throw new Exception(what);
    }

    public static void CopyDir(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
        foreach (string d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
    }
}
