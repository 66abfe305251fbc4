using System;
using System.Collections.Generic;
using System.Linq;
using Network;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world with a fresh settings file.
/// </summary>
public abstract class Scene : IDisposable
{
    protected Scene()
    {
        PlayerLoop.Reset();
        GameDirector.gameDirector = null;
        Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
        PlayerPrefs.Reload();
    }

    readonly List<Server.RaceServer> servers = new List<Server.RaceServer>();

    /// <summary>
    /// The stand-in race server on a free port, stopped when the test ends.
    /// </summary>
    protected Server.RaceServer startRace()
    {
        Server.RaceServer server = new Server.RaceServer(0, 9, 5);
        server.Start();
        servers.Add(server);
        return server;
    }

    readonly List<Server.WebSite> sites = new List<Server.WebSite>();

    /// <summary>
    /// The stand-in web site for that race on a free port, stopped when the test ends.
    /// </summary>
    protected Server.WebSite startSite(Server.RaceServer race)
    {
        Server.WebSite site = new Server.WebSite(race);
        site.Start(0);
        sites.Add(site);
        return site;
    }

    /// <summary>
    /// What the client sent to the server with this id, each read past the id.
    /// </summary>
    public static List<MessageStruct> sent(Server.RaceServer server, message id)
    {
        lock (server.received)
            return server.received.Select(m => new MessageStruct(m.getBytes())).Where(m => (message)m.getInt() == id).ToList();
    }

    readonly System.IO.TextWriter console = Console.Out;

    /// <summary>
    /// What the game and the servers write from here on, as its Debug does; the console is given
    /// back when the test ends.
    /// </summary>
    protected System.IO.StringWriter captureLog()
    {
        System.IO.StringWriter log = new System.IO.StringWriter();
        Console.SetOut(System.IO.TextWriter.Synchronized(log));
        return log;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        foreach (Server.RaceServer server in servers) server.Stop();
        foreach (Server.WebSite site in sites) site.Stop();
        PlayerLoop.Reset();
    }
}

public static class Repository
{
    // The checkout: the folder above the build output that holds src/Game.csproj.
    public static string Root
    {
        get
        {
            string dir = System.AppContext.BaseDirectory;
            while (!System.IO.File.Exists(System.IO.Path.Combine(dir, "src", "Game.csproj"))) dir = System.IO.Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
