// Test support: the repo's paths, the player run as a process with a command script, the engine started
// in-process with the game's singletons cleared, and the server stand-ins started on a free loopback port.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Repo
{
    public static readonly string Root = Find();
    public static string Assets => Path.Combine(Root, "Assets");

    static string Find()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "Archery.slnx"))) return d.FullName;
        throw new DirectoryNotFoundException("repo root");
    }
}

public sealed class TempDir : IDisposable
{
    public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "archery-test-" + Guid.NewGuid().ToString("N"));
    public TempDir() { Directory.CreateDirectory(Path); }
    public string File(string name) => System.IO.Path.Combine(Path, name);
    public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
}

public static class PlayerRun
{
    // Runs the player with ARCHERY_DATA=data and the script on standard input; returns what it printed.
    public static string Run(string data, string script, params (string, string)[] env)
    {
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        psi.Environment["ARCHERY_ASSETS"] = Repo.Assets;
        psi.Environment["ARCHERY_DATA"] = data;
        psi.Environment["ARCHERY_UPDATE_URL"] = "http://127.0.0.1:" + FreePort() + "/request.php";
        psi.Environment["ARCHERY_LOGIN_URL"] = "http://127.0.0.1:" + FreePort() + "/Archery/login";
        foreach (var (k, v) in env) psi.Environment[k] = v;
        using var p = Process.Start(psi);
        var err = p.StandardError.ReadToEndAsync();
        p.StandardInput.Write(script.Replace("\r", ""));
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        Assert.True(p.WaitForExit(120000), "player did not exit");
        Assert.True(p.ExitCode == 0, "player failed: " + err.Result + output);
        return output + err.Result;
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }
}

public static class Game
{
    // Starts the engine on a fresh data folder, clears the game's own static singletons and points the
    // server settings at unused loopback ports (a test that needs a server sets its own).
    public static void Start(string data)
    {
        Host.Start(Repo.Assets, data);
        UpdateConfig.URL = "http://127.0.0.1:" + PlayerRun.FreePort() + "/request.php";
        HttpNetWork.httpIP = "http://127.0.0.1:" + PlayerRun.FreePort() + "/Archery/login";
        foreach (var t in typeof(UserData).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                if (f.FieldType == t && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
        var res = typeof(ResourcesManager).GetField("loadedRes", BindingFlags.Static | BindingFlags.NonPublic);
        ((System.Collections.IDictionary)res.GetValue(null)).Clear();
    }
}

public sealed class Server : IDisposable
{
    readonly Process p;
    public readonly int Port = PlayerRun.FreePort();

    // kind "update" or "login"; args as stubs/servers.py takes them.
    public Server(string kind, params string[] args)
    {
        var psi = new ProcessStartInfo("python3") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var a in new[] { Path.Combine(Repo.Root, "stubs", "servers.py"), kind, "--port", Port.ToString() }.Concat(args))
            psi.ArgumentList.Add(a);
        p = Process.Start(psi);
        p.ErrorDataReceived += (s, e) => { };
        p.BeginErrorReadLine();
        Assert.Contains("ready", p.StandardOutput.ReadLine());
    }

    public string Url(string path) => "http://127.0.0.1:" + Port + path;

    public void Dispose()
    {
        p.Kill();
        p.WaitForExit();
        p.Dispose();
    }
}
