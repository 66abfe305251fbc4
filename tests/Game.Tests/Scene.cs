using System;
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

    public void Dispose()
    {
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
