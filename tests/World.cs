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
        FrameLoop.RunFrames(10);
    }

    static string SourceDir([System.Runtime.CompilerServices.CallerFilePath] string file = "")
    {
        return Path.GetDirectoryName(file);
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
