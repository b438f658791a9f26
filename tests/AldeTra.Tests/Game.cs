// Test helper: the server stand-in in-process on a free loopback port, and the game booted
// through Core as the start boots it, pointed at that port by the settings saved under the
// PlayerPrefs key "Settings".
using System;
using System.IO;
using AldeTra;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly Server server;
    public TestLoginUI login;

    /// <summary>
    /// A fresh engine; with running, a second boot against that server instead of a new one.
    /// </summary>
    public Game(Server running = null)
    {
        EngineHost.Reset();
        server = running ?? new Server();
        int port = running != null ? running.Port : server.Start(0);
        JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "StreamingAssets", "settings.json")));
        settings["Sockets"]["Port_Local"] = port;
        PlayerPrefs.SetString("Settings", settings.ToString());
        PlayerPrefs.SetInt("tutorial", 1);
        Scenes.Register();
        EngineHost.RegisterScene("Intro", () => login = Scenes.Intro());
    }

    /// <summary>
    /// Boots from CoreSetup to the login screen, with the session token in hand.
    /// </summary>
    public TestLoginUI Boot()
    {
        Scenes.CoreSetup();
        Assert.True(Until(() => login != null && Time.frameCount > 0 && Core.main.moss.GetSessionToken != null && Core.main.helper != null));
        Step(2);
        return login;
    }

    /// <summary>
    /// Boots and registers a new name through the login screen, up to the menu.
    /// </summary>
    public GenericPlayer Register(string name)
    {
        Boot();
        login.name_input.text = name;
        login.Register();
        Assert.True(Until(() => UIManager.manager != null && UIManager.manager.panelConta.txt_nome.text == name));
        return Core.main.player;
    }

    public bool Until(Func<bool> done, float seconds = 15f)
    {
        return EngineHost.StepUntil(done, seconds);
    }

    public void Step(int frames)
    {
        for (int i = 0; i < frames; i++)
            EngineHost.Step();
    }

    public Server.Account Account(string name)
    {
        lock (server.Sync)
            return server.Accounts.Find(a => a.name == name);
    }

    public void Dispose()
    {
        server.Stop();
        Step(5);
        EngineHost.Reset();
    }
}
