using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in keeps static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the start program does, with its save in a fresh temporary folder.</summary>
static class Game
{
    public static string SaveFolder { get; private set; }

    public static void NewSave()
    {
        // The last test's scene is torn down first, so what it saves on the way out stays in its own save.
        EngineLoop.Reset();
        if (Directory.Exists(SaveFolder))
            Directory.Delete(SaveFolder, true);
        SaveFolder = Path.Combine(Path.GetTempPath(), "stealth-platformer-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
    }

    /// <summary>A new run of the program on the current save.</summary>
    public static void Start()
    {
        EngineLoop.Reset();
        Host.Start();
    }

    /// <summary>A new user's first run: the start menu's StartGame, then the opening glide to the ground.</summary>
    public static void StartPlaying()
    {
        NewSave();
        Start();
        Play("click StartMenu.StartGame", "wait 150");
    }

    public static void Play(params string[] lines)
    {
        foreach (var line in lines)
            Host.Run(line);
    }

    public static GameObject Player => GameObject.FindGameObjectWithTag("Player");

    /// <summary>A field of a component, private ones included, as the inspector shows it.</summary>
    public static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
}
