// Stand-ins for the social platform (sign-in, leaderboards, achievements): PriveLio.Context's
// SocialPlatformBase and LeaderboardInfo, and PriveLio.SocialInfoReporter.
// Nothing leaves the machine: every score and achievement reported is kept here; not signed in
// until the player signs in, and the player may decline (NextSignInAnswer). A new start
// (Engine.Reset) forgets both.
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
    /// <summary>Host: the player's answer on the next sign-in screen (yes unless set).</summary>
    public static bool NextSignInAnswer = true;
    public static int SignInRequests { get; private set; }
    public static int LeaderboardUIShown { get; private set; }
    public static int AchievementsUIShown { get; private set; }

    static SocialPlatformBase()
    {
      UnityEngine.Engine.Resetting += () => { Authenticated = false; NextSignInAnswer = true; SignInRequests = LeaderboardUIShown = AchievementsUIShown = 0; };
    }

    /// <summary>
    /// Answers at once when signed in. Otherwise it asks the player to sign in, as the platform's
    /// sign-in screen does: the player signs in there or declines, and the answer comes on the
    /// next frame.
    /// </summary>
    public static void Authenticate(Action<bool> callback)
    {
      if (!Authenticated)
      {
        SignInRequests++;
        TaskManager.DoSecondsAfter(() =>
        {
          Authenticated = NextSignInAnswer;
          NextSignInAnswer = true;
          if (callback != null) callback(Authenticated);
        }, 0f);
      }
      else if (callback != null) callback(true);
    }

    public static void SignOut() { Authenticated = false; }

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

    static SocialInfoReporter() { UnityEngine.Engine.Resetting += () => { Scores.Clear(); Achievements.Clear(); }; }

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
