using System;
using System.IO;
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
        Engine.Reset();
    }

    public static void Start(bool sameSaveFolder = false)
    {
        if (!sameSaveFolder || SaveFolder == null)
            NewSaveFolder();
        Engine.Reset();
        new GameObject("Director").AddComponent<Director>();
        Engine.RunFrames(70);
    }
}
