using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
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
    /// A new process: the engine starts afresh, and so does every static field of the game (board
    /// events, caches of the data, lists of live blocks), back to the value it had at first.
    /// </summary>
    static void Restart()
    {
        Engine.Reset();
        foreach (var (field, value) in initialStatics)
        {
            var fresh = Copy(value);
            if (!field.IsInitOnly)
                field.SetValue(null, fresh);
            else if (fresh is IList list && field.GetValue(null) is IList now && !now.IsFixedSize)
            {
                now.Clear();
                foreach (var item in list) now.Add(item);
            }
            else if (fresh is IDictionary map && field.GetValue(null) is IDictionary current)
            {
                current.Clear();
                foreach (DictionaryEntry e in map) current.Add(e.Key, e.Value);
            }
        }
    }

    static readonly List<(FieldInfo, object)> initialStatics = SnapshotStatics();

    static List<(FieldInfo, object)> SnapshotStatics()
    {
        var list = new List<(FieldInfo, object)>();
        foreach (var type in typeof(Director).Assembly.GetTypes())
        {
            var ns = type.Namespace ?? "";
            if (type.ContainsGenericParameters || ns.StartsWith("UnityEngine") || ns.StartsWith("Holoville"))
                continue;
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral)
                    list.Add((f, Copy(f.GetValue(null))));
        }
        return list;
    }

    /// <summary>A copy of arrays and collections (deep), the value itself otherwise.</summary>
    static object Copy(object value)
    {
        if (value is Array array)
        {
            var copy = (Array)array.Clone();
            for (int i = 0; array.Rank == 1 && i < copy.Length; i++)
                copy.SetValue(Copy(array.GetValue(i)), i);
            return copy;
        }
        if (value is IDictionary map)
        {
            var copy = (IDictionary)Activator.CreateInstance(value.GetType());
            foreach (DictionaryEntry e in map)
                copy.Add(e.Key, Copy(e.Value));
            return copy;
        }
        if (value is IEnumerable items && !(value is string) && value.GetType().GetMethod("Add") is MethodInfo add && value.GetType().GetConstructor(Type.EmptyTypes) != null)
        {
            var copy = Activator.CreateInstance(value.GetType());
            foreach (var item in items)
                add.Invoke(copy, new[] { Copy(item) });
            return copy;
        }
        return value;
    }

    public static void Start(bool sameSaveFolder = false)
    {
        if (!sameSaveFolder || SaveFolder == null)
            NewSaveFolder();
        Restart();
        new GameObject("Director").AddComponent<Director>();
        Engine.RunFrames(70);
    }

    /// <summary>A button press: the first active object of that name gets the message, then a frame runs.</summary>
    public static void Press(string name, string method, object arg = null)
    {
        Engine.Objects.First(g => g.name == name && g.activeInHierarchy).SendMessage(method, arg);
        Engine.RunFrames(1);
    }
}
