// Stand-ins for the social platform (sign-in, leaderboards, achievements): PriveLio.Context's
// SocialPlatformBase and LeaderboardInfo, and PriveLio.SocialInfoReporter.
// Nothing leaves the machine: every score and achievement reported is kept here.
using System;
using System.Collections.Generic;

namespace PriveLio.Context
{
  public class LeaderboardInfo
  {
    public string id;
  }

  public class SocialPlatformBase
  {
    public static LeaderboardInfo[] leaderboards = {
      new LeaderboardInfo { id = "leaderboard.score" }, new LeaderboardInfo { id = "leaderboard.stage" },
      new LeaderboardInfo { id = "leaderboard.blockcount" }, new LeaderboardInfo { id = "leaderboard.adventurestage" },
      new LeaderboardInfo { id = "leaderboard.adventurestar" }, new LeaderboardInfo { id = "leaderboard.puzzlestage" },
      new LeaderboardInfo { id = "leaderboard.puzzlescore" } };

    public static bool Authenticated { get; internal set; }
    public static int LeaderboardUIShown { get; private set; }
    public static int AchievementsUIShown { get; private set; }

    /// <summary>Signs the player in; the stand-in's sign-in accepts.</summary>
    public static void Authenticate(Action<bool> callback)
    {
      Authenticated = true;
      if (callback != null) callback(true);
    }

    public static void ShowLeaderboardUI() { LeaderboardUIShown++; }
    public static void ShowAchievementsUI() { AchievementsUIShown++; }
  }
}

namespace PriveLio
{
  public static class SocialInfoReporter
  {
    public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
    public static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();

    public static void ReportScore(long score, string leaderboardId, Action<bool> callback)
    {
      Scores[leaderboardId] = score;
      if (callback != null) callback(true);
    }

    public static void ReportProgress(double progress, string achievementId, Action<bool> callback)
    {
      Achievements[achievementId] = progress;
      if (callback != null) callback(true);
    }

    public static void SyncLeaderBoard() { }
    public static void SyncAchievements() { }
  }
}
