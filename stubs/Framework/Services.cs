// Plain stand-ins for the services around the game, which are not rebuilt: ads (AdManager, Banner:
// nothing is shown; the banner's height counts once ads run), billing (PriveLio.Store.UncleBill:
// always unpaid unless a test's own call says otherwise; OpenStore opens nothing), analytics
// (DWATTLight, DWATTHelper: log to the console), native sharing (NativeInterface) and the
// platform's store kind (PlatformContext; the build's store is the setting GAME_STORE). A new start (Engine.Reset) starts ads and billing afresh.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Game.Tests")]

public static class AdManager
{
  public enum AdType { INTERSTITIAL = 0 }

  /// <summary>The height a banner takes on the 720x1280 screen while ads run.</summary>
  public const int BannerHeight = 100;

  public static Action<AdType> OnShown;
  public static bool IsRunning { get; private set; }
  public static int ImpressionCount { get; private set; }
  public static float SkipInterstitialUntil { get; private set; }

  static AdManager() { Engine.Resetting += () => { IsRunning = false; OnShown = null; ImpressionCount = 0; SkipInterstitialUntil = 0; }; }

  public static void Run(int code) { IsRunning = true; }
  public static void Stop() { IsRunning = false; }
  public static void SkipInterstitial(int seconds) { SkipInterstitialUntil = Time.time + seconds; }
  public static int GetBannerHeightInPixel() { return IsRunning ? BannerHeight : 0; }
}

public class Banner { }

namespace PriveLio.Store
{
  public static class UncleBill
  {
    /// <summary>Whether the player has paid (no ads): no purchase is ever made here.</summary>
    public static bool IsRich { get; internal set; }

    static UncleBill() { Engine.Resetting += () => IsRich = false; }
    /// <summary>The store the build is for: the setting GAME_STORE (AppStore, AmazonStore), Google Play when unset.</summary>
    public static PlatformContext.StoreType storeType
    {
      get
      {
        PlatformContext.StoreType store;
        return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_STORE"), true, out store) ? store : PlatformContext.StoreType.GooglePlay;
      }
    }

    public static void OpenStore() { Debug.Log("UncleBill.OpenStore: no store here"); }
  }
}

public class PlatformContext
{
  public enum StoreType { AmazonStore = 0, GooglePlay = 1, AppStore = 2 }
}

public static class DWATTLight
{
  public static void logEvent(string eventName, string param1, string param2)
  {
    Debug.Log("[analytics] " + eventName + " " + param1 + " " + param2);
  }
}

public static class DWATTHelper
{
  public static void logEvent(string eventName, string param1, object param2)
  {
    Debug.Log("[analytics] " + eventName + " " + param1 + " " + param2);
  }

  public static void logEvent(string eventName, string param1, string param2, string param3, string param4)
  {
    Debug.Log("[analytics] " + eventName + " " + param1 + " " + param2 + " " + param3 + " " + param4);
  }

  public static void startStageEvent(string stageName) { Debug.Log("[analytics] stage start " + stageName); }

  public static void endStageEvent(bool isSuccess, int starCount) { Debug.Log("[analytics] stage end " + isSuccess + " " + starCount); }
}

public static class NativeInterface
{
  public static void ShowShare(string subject, string text, Texture2D image) { Debug.Log("Share: " + subject + " " + text); }
}
