/*
 * Gives every test a fresh start of the game and a local HTTP server to download from. GameTest
 * resets the game's static settings and restarts it with a per-test save folder. TestServer serves
 * a copy of the server files and records each requested path. A test needing the net calls
 * StartServer, which points GeneralSettings.serverURL at the server, before StartGame. WaitFor
 * polls a condition while letting the host run, and the Shows, Text, PlayLevel and FindAllListed
 * helpers read and drive the UI by GameObject name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh install of the game, started through the example host; the download server
/// is offline unless the test starts one.
/// </summary>
public abstract class GameTest : IDisposable {
    /// <summary>
    /// xUnit makes a new class instance per test, so each test gets its own GUID-named save folder.
    /// </summary>
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
    protected TestServer server;

    protected GameTest() {
        // Loopback port 9, where no test server listens, so downloads fail until StartServer
        // replaces the URL.
        GeneralSettings.serverURL = "http://127.0.0.1:9/";
        // Tests that need a shorter time attack lower this before StartGame.
        Scenes.timeAttackSeconds = 30;
    }

    public void Dispose() {
        Player.Quit();
        server?.Dispose();
    }

    protected void StartServer() {
        server = new TestServer();
        GeneralSettings.serverURL = server.url;
    }

    /// <summary>A new run of the app: what a new process starts with.</summary>
    protected void StartGame() {
        Player.Quit();
        // Clears static state that would otherwise carry over from the previous run in this
        // process: recorded Android calls, the settings and versions flags, the version markers,
        // the repeat key lists and the time-attack and start flags.
        AndroidNativeFunctions.calls.Clear();
        GeneralSettings.settingsLoaded = false;
        GeneralSettings.versionsFileDownloaded = false;
        GeneralSettings.scenesVersionFromNet = GeneralSettings.jsonVersionFromNet = '*';
        GeneralSettings.crossPromoVersionFromNet = GeneralSettings.crossPromoJSONVersionFromNet = '*';
        GeneralSettings.keysToRepeat.Clear();
        GeneralSettings.keysToNotRepeat.Clear();
        GeneralSettings.isTimeAttack = false;
        Variables.startGame = false;
        Host.Start(saveFolder);
    }

    protected static void WaitFor(Func<bool> condition, float seconds = 15) {
        // realtimeSinceStartup keeps counting when the game's time scale is changed; with the
        // default 15 seconds and 0.05-second waits the condition is polled up to about 300 times
        // before the "timed out" assertion fails.
        float end = Time.realtimeSinceStartup + seconds;
        while (!condition()) {
            Assert.True(Time.realtimeSinceStartup < end, "timed out");
            Host.Wait(0.05f);
        }
    }

    protected static bool Shows(string name) {
        // GameObject.Find returns only active objects, so this is true only while the named object
        // is active.
        return GameObject.Find(name) != null;
    }

    protected static string Text(string name) {
        // Throws if no active object has that name or if it has no Text component.
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    protected static GameControllerBaseClass Controller {
        get { return GameObject.Find("GameController").GetComponent<GameControllerBaseClass>(); }
    }

    /// <summary>Plays a level from the menu until its words are listed.</summary>
    protected static void PlayLevel(int level) {
        Host.PickLevel(level.ToString());
        // Item1 showing text means the word list has been filled.
        WaitFor(() => Shows("Item1") && Text("Item1").Length > 0);
    }

    /// <summary>Taps the listed words until none is left; returns the words found.</summary>
    protected static List<string> FindAllListed() {
        List<string> found = new List<string>();
        string word;
        // Each pass takes the first non-empty label among the three items, reading later ones only
        // when earlier ones are empty; FirstOrDefault gives null once all are empty, which ends
        // the loop.
        while ((word = new[] { "Item1", "Item2", "Item3" }.Select(Text).FirstOrDefault(w => w.Length > 0)) != null) {
            Host.Tap(word);
            found.Add(word);
        }
        return found;
    }
}

/// <summary>A static web server on this machine over a copy of stubs/server.</summary>
public class TestServer : IDisposable {
    readonly HttpListener listener = new HttpListener();
    public readonly string folder = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid());
    public readonly string url;
    public readonly List<string> requests = new List<string>();

    public TestServer() {
        Directory.CreateDirectory(folder);
        // Copies the files so a test can delete or rewrite them without touching the ones next to
        // the binaries.
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "server"))) {
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        }
        // Binding to port 0 lets the OS choose a free loopback port; the probe is stopped so
        // HttpListener can take that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(Serve);
    }

    public int Requests(string file) {
        // Locked because Serve adds to the list from a worker thread.
        lock (requests) {
            return requests.Count(r => r == file);
        }
    }

    async Task Serve() {
        while (listener.IsListening) {
            HttpListenerContext context;
            try {
                // An HttpListenerException here ends the serving loop.
                context = await listener.GetContextAsync();
            } catch (HttpListenerException) {
                return;
            }
            // Unescaping records and looks up a request for "Level%206.unity3d" as "Level
            // 6.unity3d".
            string file = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'));
            lock (requests) {
                requests.Add(file);
            }
            string path = Path.Combine(folder, file);
            if (File.Exists(path)) {
                byte[] data = File.ReadAllBytes(path);
                context.Response.ContentLength64 = data.Length;
                await context.Response.OutputStream.WriteAsync(data, 0, data.Length);
            } else {
                // A missing file answers 404 with an empty body.
                context.Response.StatusCode = 404;
            }
            context.Response.Close();
        }
    }

    public void Dispose() {
        listener.Close();
    }
}
