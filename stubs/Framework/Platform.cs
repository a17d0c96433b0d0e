// Stand-ins for the maker's platform helpers: BMCommon.BMTool, Platform, BMPlatform,
// PriveLio.Diagnostics.Debugger, and the sound helper BMSoundHelper (keeps what would play; there is
// no sound device).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BMCommon
{
  public static class BMTool
  {
    /// <summary>A stable per-install index in 0..max-1, kept in PlayerPrefs.</summary>
    public static int GetUniqueIndex(int max)
    {
      if (!PlayerPrefs.HasKey("bm_unique_index"))
      {
        PlayerPrefs.SetInt("bm_unique_index", UnityEngine.Random.Range(0, 10000));
        PlayerPrefs.Save();
      }
      return PlayerPrefs.GetInt("bm_unique_index") % max;
    }

    /// <summary>Visits min..max once each in random order until action returns false.</summary>
    public static void ExecuteForEachRandomIndex(int min, int max, Func<int, bool> action)
    {
      var order = Enumerable.Range(min, max - min + 1).ToList();
      for (int i = order.Count - 1; i > 0; i--)
      {
        int j = UnityEngine.Random.Range(0, i + 1);
        int t = order[i]; order[i] = order[j]; order[j] = t;
      }
      foreach (var i in order)
        if (!action(i)) break;
    }

    /// <summary>A length in screen pixels as world units for that camera.</summary>
    public static float ConvertPixelToWorldLength(Camera cam, float pixel)
    {
      return pixel / cam.pixelHeight * cam.orthographicSize * 2;
    }

    /// <summary>The stand-in's textures hold no pixels, so there is no alpha to clear.</summary>
    public static void ConvertToNonTransparent(Texture2D texture) { }
  }
}

namespace PriveLio.Diagnostics
{
  public static class Debugger
  {
    public static void Assert(bool condition, string message = null)
    {
      if (!condition) Debug.LogError("Assertion failed: " + message);
    }
  }
}

public static class Platform
{
  /// <summary>Starts the platform layer: notes whether this is the first run after install.</summary>
  public static void Init()
  {
    BMPlatform.isFirstRun = !PlayerPrefs.HasKey("bm_launched");
    PlayerPrefs.SetInt("bm_launched", 1);
    PlayerPrefs.Save();
  }

  public static void SafeCallback(Action callback) { if (callback != null) callback(); }
}

public static class BMPlatform
{
  public static bool isFirstRun { get; internal set; }
}

public static class BMSoundHelper
{
  static readonly Dictionary<string, int> maxChannel = new Dictionary<string, int>();
  static readonly Dictionary<int, string> bgm = new Dictionary<int, string>();

  public static void SetMaxChannelForClip(string clipName, int max) { maxChannel[clipName] = max; }

  public static void Play(string clipName, bool loop = false, float volume = 1f) { }

  public static void PlayBGM(string clipName, int channel, bool loop = true, bool fade = false) { bgm[channel] = clipName; }

  /// <summary>Stops the music on a channel, or on every channel when none is given.</summary>
  public static void StopBGM(int channel = -1, bool fade = false, float fadeTime = 0f)
  {
    if (channel < 0) bgm.Clear();
    else bgm.Remove(channel);
  }

  public static bool IsPlaying(string clipName) { return bgm.ContainsValue(clipName); }
}
