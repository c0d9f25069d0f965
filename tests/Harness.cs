using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game-server stand-in once, in-process on a free loopback port, and launches the
/// game through the example host's scenes; tests drive it with the host's typed commands.
/// </summary>
public static class Harness
{
    static WebApplication server;
    public static string ServerUrl { get; private set; }

    /// <summary>Launches the game from Splash with the given PlayerPrefs file (a new one if null).</summary>
    public static string Launch(string prefsFile = null, string serverUrl = null)
    {
        if (server == null)
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = GameServerHost.Start($"http://127.0.0.1:{port}");
            ServerUrl = $"http://127.0.0.1:{port}/api/";
        }
        prefsFile ??= Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
        Scenes.Start(serverUrl ?? ServerUrl, prefsFile);
        return prefsFile;
    }

    /// <summary>One of the example host's commands (list, type, click, call, key, drag, wait, show, scene).</summary>
    public static string Do(string command) => Commands.Run(command);

    public static void Wait(float seconds) => EngineHost.Run(seconds);

    public static string NewName() => "p" + Guid.NewGuid().ToString("N").Substring(0, 10);
}
