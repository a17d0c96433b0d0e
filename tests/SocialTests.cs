/*
 * Checks the social and ad layers through counters on the test platform: the rank popup signs in
 * first and then reports saved records to the leaderboards, high-score achievements are reported
 * only once, and the result screen lifts its buttons above the banner until a purchase turns it
 * off.
 */
using System.Linq;
using PriveLio;
using PriveLio.Context;
using UnityEngine;
using Xunit;

public class SocialTests
{
    static void Click(string name, string method)
    {
        // Sends the message to the first active object with that name, with a null argument.
        Engine.Objects.First(g => g.name == name && g.activeInHierarchy).SendMessage(method, null);
    }

    [Fact]
    public void RankPopupAsksToSignInThenReportsTheSaveDataInBoardOrder()
    {
        TestHost.Start();
        var data = DataContainer<Data.Root>.Data;
        // Each value is distinct, so the order of the reported scores can be checked.
        data.episodePackage[0].record.bestScore = 6500;
        data.episodePackage[0].record.bestStage = 4;
        var sv = data.gameData.record;
        sv.bestBlockCount = 33; sv.bestAdventureStage = 5; sv.totalAdventureStarCount = 6; sv.bestPuzzleStage = 7; sv.totalPuzzleScore = 800;
        data.episodePackage[19].record.bestStage = 9;

        Click("IntroScene", "OnClickRank");
        Assert.Equal("GoogleGameServicePopup", Scene.CurrentPopup());
        Click("GoogleGameServicePopup", "OnClickLeaderboard");

        // Signed out, the button only asks to sign in.
        Assert.Equal(1, SocialPlatformBase.SignInRequests);
        Assert.False(SocialPlatformBase.Authenticated);
        Assert.Empty(SocialInfoReporter.Scores);
        Assert.Equal(0, SocialPlatformBase.LeaderboardUIShown);

        // One frame completes the sign-in; the leaderboard UI then opens once and the scores
        // follow the order of the leaderboard list.
        Engine.RunFrames(1);
        Assert.True(SocialPlatformBase.Authenticated);
        Assert.False(Scene.IsLocked);
        Assert.Equal(1, SocialPlatformBase.LeaderboardUIShown);
        Assert.Equal(SocialPlatformBase.leaderboards.Select(b => b.id), SocialInfoReporter.Scores.Keys.Take(7));
        Assert.Equal(new long[] { 6500, 4, 33, 5, 6, 7, 800 }, SocialInfoReporter.Scores.Values.Take(7));
        Assert.Equal(9, SocialInfoReporter.Scores.Single(s => s.Key.EndsWith("beststagevarietypopstar")).Value);
    }

    [Fact]
    public void HighScoreAchievementIsReportedOnce()
    {
        TestHost.Start();
        DataContainer<Data.Root>.Data.episodePackage[0].record.bestScore = 6500;

        // 6500 passes both the 3000 and the 6000 thresholds; keys are compared after their last
        // dot.
        AchievementReporter.Report(false);
        Assert.Equal(new[] { "highscore3000", "highscore6000" },
            SocialInfoReporter.Achievements.Keys.Select(k => k.Substring(k.LastIndexOf('.') + 1)));

        SocialInfoReporter.Achievements.Clear();
        // With the same data, a second report sends nothing new.
        AchievementReporter.Report(false);
        Assert.Empty(SocialInfoReporter.Achievements);
    }

    [Fact]
    public void BannerRunsWhileUnpaidAndStopsOncePaid()
    {
        TestHost.Start();
        Assert.Equal(AdManager.BannerHeight, AdManager.GetBannerHeightInPixel());

        var episode = DataContainer<Data.Root>.Data.episodePackage[0];
        Scene.ChangeTo("ResultScene", new object[] { 100, 2, 500, 3, episode });
        var result = Scene.CurrentScene().GetComponent<ResultSceneHandler>();
        var cam = Scene.SceneCamera;
        float bottom = cam.GetComponent<tk2dCamera>().ScreenExtents.yMin;
        float banner = BMCommon.BMTool.ConvertPixelToWorldLength(cam, AdManager.BannerHeight);
        Assert.True(banner > 0);
        // The buttons sit at the screen bottom plus the banner height in world units, less 0.05,
        // compared to three decimals.
        Assert.Equal(bottom + banner - 0.05f, result.buttons.transform.localPosition.y, 3);

        // Once the player is marked as paying and a coin is gained, the banner height reads 0.
        PriveLio.Store.UncleBill.IsRich = true;
        Wallet.Gain("coin", 1);
        Assert.Equal(0, AdManager.GetBannerHeightInPixel());
    }
}
