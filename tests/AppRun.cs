using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

// The program started as its own process, as the README's start command does: a fresh work folder
// (its own StreamingAssets copy and run/ folder), every http(s) request routed to the test's server
// stand-in, standard input as the device and standard output as the screen.
public sealed class AppRun : IDisposable
{
    public readonly string Dir;
    readonly Process process;
    readonly List<string> lines = new List<string>();

    /// <summary>A new work folder holding a copy of the shipped StreamingAssets.</summary>
    public static string NewDir()
    {
        World.Configure();
        string dir = Path.Combine(Path.GetTempPath(), "arbook-run-" + Guid.NewGuid().ToString("N"));
        World.CopyDir(Path.Combine(World.RepoRoot, "StreamingAssets"), Path.Combine(dir, "StreamingAssets"));
        return dir;
    }

    /// <summary>Sets keys of the work folder's extconfig.json, e.g. ("channelid", "-1").</summary>
    public static void SetExtConfig(string dir, string key, string jsonValue)
    {
        string path = Path.Combine(dir, "StreamingAssets", "extconfig.json");
        LitJson.JsonData json = LitJson.JsonMapper.ToObject(File.ReadAllText(path));
        json[key] = LitJson.JsonMapper.ToObject("[" + jsonValue + "]")[0];
        File.WriteAllText(path, json.ToJson());
    }

    public AppRun(string dir = null, string serverUrl = null, params string[] env)
    {
        World.Configure();
        Dir = dir ?? NewDir();
        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\"");
        info.WorkingDirectory = Dir;
        info.RedirectStandardInput = true;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        info.UseShellExecute = false;
        info.Environment["STANDIN_HTTP"] = serverUrl ?? World.ServerUrl;
        for (int i = 0; i + 1 < env.Length; i += 2) info.Environment[env[i]] = env[i + 1];
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) { lines.Add(e.Data); Monitor.PulseAll(lines); } };
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) { lines.Add(e.Data); Monitor.PulseAll(lines); } };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    /// <summary>Everything printed so far (screen, log, errors).</summary>
    public string[] Lines { get { lock (lines) return lines.ToArray(); } }

    /// <summary>Waits until a printed line contains text; false after the timeout.</summary>
    public bool WaitFor(string text, int seconds = 30)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        lock (lines)
        {
            int seen = 0;
            while (true)
            {
                for (; seen < lines.Count; seen++) if (lines[seen].Contains(text)) return true;
                TimeSpan left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero) return false;
                if (process.HasExited)
                {
                    // lines printed just before the exit may still be on their way: read the
                    // output to its end, then look once more
                    Monitor.Exit(lines);
                    process.WaitForExit();
                    Monitor.Enter(lines);
                    for (; seen < lines.Count; seen++) if (lines[seen].Contains(text)) return true;
                    return false;
                }
                Monitor.Wait(lines, left < TimeSpan.FromMilliseconds(200) ? left : TimeSpan.FromMilliseconds(200));
            }
        }
    }

    public void Send(string command)
    {
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
    }

    /// <summary>Sends quit and waits for the program to stop; true if it did.</summary>
    public bool Quit(int seconds = 20)
    {
        if (!process.HasExited) Send("quit");
        return process.WaitForExit(seconds * 1000);
    }

    public void Dispose()
    {
        if (!process.HasExited && !Quit()) process.Kill(true);
        process.Dispose();
    }
}
