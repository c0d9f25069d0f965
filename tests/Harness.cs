using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game-server stand-in once, in-process on a free loopback port, and launches the
/// game through the example host's scenes; tests drive it with the host's typed commands.
/// Test files import it with <c>using static Harness;</c>.
/// </summary>
public static class Harness
{
    static WebApplication server;
    public static string ServerUrl { get; private set; }
    public static readonly HttpClient Http = new HttpClient();
    public const string Popup = "Canvas/FeedbackPopup/Panel/Message";

    /// <summary>Launches the game from Splash with the given PlayerPrefs file (a new one if null).</summary>
    public static string Launch(string prefsFile = null, string serverUrl = null)
    {
        if (server == null)
        {
            string url = FreeUrl();
            server = GameServerHost.Start(url);
            ServerUrl = url + "/api/";
        }
        prefsFile ??= NewPrefsFile();
        Scenes.Start(serverUrl ?? ServerUrl, prefsFile);
        return prefsFile;
    }

    /// <summary>One of the example host's commands (list, type, click, call, key, drag, wait, show, scene).</summary>
    public static string Do(string command) => Commands.Run(command);

    public static void Wait(float seconds) => EngineHost.Run(seconds);

    public static string NewName() => "p" + Guid.NewGuid().ToString("N").Substring(0, 10);

    /// <summary>A path for a new PlayerPrefs file in the temp folder.</summary>
    public static string NewPrefsFile() => Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

    /// <summary>http://127.0.0.1:port with a loopback port that was free a moment ago.</summary>
    public static string FreeUrl()
    {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return $"http://127.0.0.1:{port}";
    }

    // --- the server stand-in, over HTTP ---

    /// <summary>Posts the fields (values by ToString) as a form to the server stand-in's endpoint and returns its JSON answer.</summary>
    public static JsonElement Post(string endpoint, params (string key, object value)[] fields)
    {
        var form = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.key, f.value.ToString())));
        string body = Http.PostAsync(ServerUrl + endpoint, form).Result.Content.ReadAsStringAsync().Result;
        return JsonDocument.Parse(body).RootElement;
    }

    /// <summary>The user's profile ("data" of get_profile.php) as the server has it.</summary>
    public static JsonElement Profile(int id) => Post("get_profile.php", ("user_id", id)).GetProperty("data");

    /// <summary>
    /// A new player registered and logged in over HTTP (with extra coins if asked), and a new PlayerPrefs
    /// file holding the session a login saves: IsLoggedIn, CurrentUserID and, if the story is done,
    /// SudahStoryMode. Harness.Launch(prefs) then relaunches into MainMenu as that player.
    /// </summary>
    public static (int id, string prefs) NewSession(bool storyDone = true, int extraCoins = 0)
    {
        if (ServerUrl == null) Launch();
        string name = NewName();
        Post("register.php", ("username", name), ("email", name + "@mail.test"), ("password", "secret1"));
        int id = Post("login.php", ("username_or_email", name), ("password", "secret1")).GetProperty("user_id").GetInt32();
        if (extraCoins > 0) Post("update_rewards.php", ("user_id", id), ("coin_reward", extraCoins), ("high_score_candidate", 0));
        string prefs = NewPrefsFile();
        PlayerPrefs.FilePath = prefs;
        PlayerPrefs.SetInt("IsLoggedIn", 1);
        PlayerPrefs.SetInt("CurrentUserID", id);
        if (storyDone) PlayerPrefs.SetInt("SudahStoryMode", 1);
        return (id, prefs);
    }

    // --- the player's eyes ---

    public static string Scene => SceneManager.GetActiveScene().name;
    public static GameObject Find(string path) => EngineHost.Find(path);
    public static T Get<T>(string path) => Find(path).GetComponent<T>();
    /// <summary>Whether the object at the path is there and active.</summary>
    public static bool Active(string path) => Find(path) != null;
    /// <summary>The TMP text at the path; null if the object is not there or not active.</summary>
    public static string Text(string path) => Find(path)?.GetComponent<TMP_Text>().text;

    public static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    /// <summary>Runs frame by frame until the condition holds (at most the given game time); returns whether it did.</summary>
    public static bool RunUntil(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60f; i++)
        {
            if (condition()) return true;
            EngineHost.Step();
        }
        return condition();
    }

    /// <summary>RunUntil, asserting that the condition came to hold.</summary>
    public static void Until(Func<bool> done, float seconds = 5f) => Assert.True(RunUntil(done, seconds));

    /// <summary>The messages logged while <paramref name="act"/> runs, each as "LogType: text".</summary>
    public static List<string> Logs(Action act)
    {
        var logs = new List<string>();
        Application.LogCallback h = (text, _, type) => logs.Add(type + ": " + text);
        Application.logMessageReceived += h;
        try { act(); } finally { Application.logMessageReceived -= h; }
        return logs;
    }
}

/// <summary>
/// A test class that fails a test on the exceptions the game logs during it (or, with checkAtEnd false,
/// leaves checking <see cref="exceptions"/> to its tests) and starts and ends every test in English.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> exceptions = new List<string>();
    readonly bool checkAtEnd;
    readonly string onlyInScene;

    /// <param name="checkAtEnd">Whether Dispose asserts that no exception was logged.</param>
    /// <param name="onlyInScene">If set, only exceptions logged while that scene is active count.</param>
    protected GameTest(bool checkAtEnd = true, string onlyInScene = null)
    {
        this.checkAtEnd = checkAtEnd;
        this.onlyInScene = onlyInScene;
        LanguageSelector.CurrentLanguage = "en";
        Application.logMessageReceived += Collect;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Collect;
        LanguageSelector.CurrentLanguage = "en";
        if (checkAtEnd) Assert.Empty(exceptions);
    }

    void Collect(string message, string stack, LogType type)
    {
        if (type == LogType.Exception && (onlyInScene == null || Harness.Scene == onlyInScene)) exceptions.Add(message + "\n" + stack);
    }
}
