using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, on a fresh save folder (or on the folder of an earlier
/// start, as a second launch of the same install).
/// </summary>
public static class TestHost
{
    public static string SaveFolder { get; private set; }

    /// <summary>A new install: an empty save folder, nothing running.</summary>
    public static void NewSaveFolder()
    {
        SaveFolder = Directory.CreateTempSubdirectory("game-test").FullName;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", SaveFolder);
        Restart();
    }

    /// <summary>
    /// A new process: the engine starts afresh, and nothing is subscribed to the game's static
    /// events and callbacks any more (the board's events, the wallet's and the ads' callbacks).
    /// </summary>
    static void Restart()
    {
        Engine.Reset();
        foreach (var type in typeof(Director).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters || (type.Namespace ?? "").StartsWith("UnityEngine") || (type.Namespace ?? "").StartsWith("Holoville"))
                continue;
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && typeof(Delegate).IsAssignableFrom(f.FieldType))
                    f.SetValue(null, null);
        }
    }

    public static void Start(bool sameSaveFolder = false)
    {
        if (!sameSaveFolder || SaveFolder == null)
            NewSaveFolder();
        Restart();
        new GameObject("Director").AddComponent<Director>();
        Engine.RunFrames(70);
    }
}
