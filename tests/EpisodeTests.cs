using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Episodes: the map ("GroupScene"), the play scene in EPISODE mode, the result scene, and
/// resuming a saved game.
/// </summary>
public class EpisodeTests
{
    static Data.Root Data { get { return DataContainer<Data.Root>.Data; } }
    static BoardControl Board { get { return Object.FindObjectOfType<BoardControl>(); } }
    static PlaySceneHandler Play { get { return Object.FindObjectOfType<PlaySceneHandler>(); } }

    static void Crush(int x, int y)
    {
        Input.Press(Board.cam.WorldToScreenPoint(BlockControl.Get(x, y).transform.position));
        Engine.RunFrames(61);
    }


    /// <summary>A tap on the map's tile of that episode, as its button sends it.</summary>
    static void ClickEpisode(string display)
    {
        var tile = Engine.Objects.First(g => g.name == "Episode" && g.activeInHierarchy && g.GetComponent<Episode>().episodeName.text == display);
        tile.SendMessage("OnClickEpisode", tile.GetComponent<tk2dUIItem>());
        Engine.RunFrames(300);
    }

    /// <summary>Replaces the blocks on the board (cell codes, column-major: x * 10 + y).</summary>
    static void SetBoard(byte[] map)
    {
        Board.ResetBoard();
        Board.Byte2Board(map, null);
    }

    /// <summary>A board of one colour: `count` blocks filling the columns from the left.</summary>
    static byte[] Column(int count, byte color)
    {
        var map = new byte[100];
        for (int i = 0; i < count; i++)
            map[i] = color;
        return map;
    }

    [Fact]
    public void AScoreEpisodeClearsAStageCarriesTheScoreAndEndsOnTheResultWithItsBests()
    {
        TestHost.Start();
        TestHost.Press("IntroScene", "OnClickEpisode");
        ClickEpisode("Classic");
        Assert.Equal("PlayScene", Scene.CurrentSceneName);

        // Stage 1 (target 1000): one group of 15 pops for 1125 and leaves no move.
        SetBoard(Column(15, 1));
        Crush(0, 0);
        Engine.RunFrames(400);
        Assert.Equal(2, Board.StageNum);
        Assert.Equal(1125, Board.TotalScore);
        Assert.Equal(2500, Board.TargetScore);
        Assert.Equal(1125, PlayerPrefs.GetInt("Stage1_Score"));
        Assert.Equal(1125, PlayerPrefs.GetInt("Stage1_BestScore"));
        Assert.Equal((2, 1125), (Data.episodePackage[0].record.stage, Data.episodePackage[0].record.score));

        // Stage 2: a pair and a lone block: 1145 < 2500 ends the game.
        var map = Column(2, 2);
        map[10] = 3;
        SetBoard(map);
        Crush(0, 0);
        Engine.RunFrames(60);
        Assert.Equal("ResultScene", Scene.CurrentSceneName);

        var record = Data.episodePackage[0].record;
        Assert.Equal((1145, 2, 1), (record.bestScore, record.bestStage, record.gameOverCnt));
        Assert.Equal(50, PriveLio.Wallet.GetItemCount("coin"));
        Assert.Null(PlaySceneHandler.GetSavedEpisode());
        // A new best stage opens what unlocks from this episode by then (Director.UnlockEpisodeFromMe).
        Assert.True(Data.episodePackage[7].record.isOpen);

        // No new best: no coins.
        Scene.ChangeTo("ResultScene", new object[] { 900, 1, 1145, 2, Data.episodePackage[0] });
        Assert.Equal(50, PriveLio.Wallet.GetItemCount("coin"));

        TestHost.Press("ResultScene", "OnClickExit");
        Assert.Equal("GroupScene", Scene.CurrentSceneName);
        Assert.False(Scene.IsPopupOpen());
    }

    [Fact]
    public void ALockedEpisodeDoesNotStart()
    {
        TestHost.Start();
        TestHost.Press("IntroScene", "OnClickEpisode");
        ClickEpisode("Ice Cream");

        Assert.Equal("GroupScene", Scene.CurrentSceneName);
        Assert.False(Data.episodePackage[7].record.isOpen);
        Assert.False(Data.episodePackage[7].record.isEntered);
    }

    [Fact]
    public void ABlockerEpisodeCountsACrushedBlockerAndTheGameSavedAfterAMoveIsResumedOrDropped()
    {
        TestHost.Start();
        Scene.ChangeTo("PlayScene", new object[] { PlaySceneHandler.PLAY_CONDITION.NEW, PlaySceneHandler.PLAY_MODE.EPISODE, Data.episodePackage[7] });
        Engine.RunFrames(300);
        int moves = Board.TouchCnt;
        int key = Play.blockerMission.blockers.Keys.Single();
        int target = Play.blockerMission.blockers[key][0];

        // Ice creams fill the bottom: a group of three blues on top of one.
        var map = Column(4, 1);
        map[0] = (byte)key;
        for (int x = 1; x < 10; x++)
            map[x * 10] = (byte)(2 + x % 2);
        SetBoard(map);
        Crush(0, 1);
        Engine.RunFrames(60);
        Assert.Equal(new[] { target, 1 }, Play.blockerMission.blockers[key]);
        Assert.Equal(moves - 1, Board.TouchCnt);

        var board = (byte[])Board.Board2Byte()[0];
        int score = Board.TotalScore;
        TestHost.Press("PlayScene", "OnClickExit");
        Assert.Equal("AlertPopup", Scene.CurrentPopup());

        // A new start of the game: the map offers the saved game, and LOAD puts it back.
        TestHost.Start(sameSaveFolder: true);
        TestHost.Press("IntroScene", "OnClickEpisode");
        TestHost.Press("AlertPopup", "OnClickConfirm");
        Engine.RunFrames(300);
        Assert.Equal(board, (byte[])Board.Board2Byte()[0]);
        Assert.Equal((score, 1, moves - 1), (Board.TotalScore, Board.StageNum, Board.TouchCnt));
        Assert.Equal(new[] { target, 1 }, Play.blockerMission.blockers[key]);

        // Declining, then confirming the second prompt, drops it.
        TestHost.Press("PlayScene", "OnClickExit");
        TestHost.Press("AlertPopup", "OnClickNo");
        Assert.Equal("ConfirmPopup", Scene.CurrentPopup());
        TestHost.Press("ConfirmPopup", "OnClickConfirm");
        Assert.False(Scene.IsPopupOpen());
        Assert.Null(PlaySceneHandler.GetSavedEpisode());
    }

    [Fact]
    public void OfTwoGamesLeftUnfinishedLoadResumesTheOneLeftLast()
    {
        TestHost.Start();
        byte[] board = null;
        // A move of `count` blocks in each episode, a pair left on the board; the map offers the game.
        void LeaveAfterAMove(int episode, int count)
        {
            Scene.ChangeTo("PlayScene", new object[] { PlaySceneHandler.PLAY_CONDITION.NEW, PlaySceneHandler.PLAY_MODE.EPISODE, Data.episodePackage[episode] });
            Engine.RunFrames(300);
            var map = Column(count, 1);
            map[10] = map[11] = 2;
            SetBoard(map);
            Crush(0, 0);
            board = (byte[])Board.Board2Byte()[0];
            TestHost.Press("PlayScene", "OnClickExit");
        }

        LeaveAfterAMove(0, 3);
        TestHost.Press("AlertPopup", "OnClickNo");
        TestHost.Press("ConfirmPopup", "OnClickNo");
        LeaveAfterAMove(7, 4);
        TestHost.Press("AlertPopup", "OnClickConfirm");
        Engine.RunFrames(300);

        Assert.Equal(board, (byte[])Board.Board2Byte()[0]);
        Assert.Equal(80, Board.TotalScore);
    }

    [Fact]
    public void TheSpawnRuleOfAnEpisodeFollowsItsOwnUpgradeLevel()
    {
        TestHost.Start();
        var episode = Data.episodePackage[2];
        episode.record.upgradeLevel = 3;

        // Level 3's table puts 16 in 5 of the 100 slots; the game data's level-0 rule has no 16.
        var counts = Enumerable.Range(0, 100).Select(_ => EpisodeHelper.GetGeneratorTouchCount(episode, -1));
        Assert.Equal(5, counts.Count(c => c == 16));
    }

    [Fact]
    public void AMissionBlockerInASquareGroupIsCollectedOnce()
    {
        TestHost.Start();
        Scene.ChangeTo("PlayScene", new object[] { PlaySceneHandler.PLAY_CONDITION.NEW, PlaySceneHandler.PLAY_MODE.EPISODE, Data.episodePackage[7] });
        Engine.RunFrames(300);
        // The shining-cube episode's goal (EpisodeHelper.GetGoalBlocker): blue cubes (45).
        Play.blockerMission.InitForBlockers(new System.Collections.Generic.Dictionary<int, int> { { 45, 3 } });

        // A square of blues whose far corner is a blue cube, over a row with no group.
        var map = Column(2, 1);
        map[10] = 1;
        map[11] = 45;
        for (int x = 2; x < 10; x++)
            map[x * 10] = (byte)(2 + x % 2);
        SetBoard(map);
        Crush(0, 0);
        Assert.Equal(new[] { 3, 1 }, Play.blockerMission.blockers[45]);
    }
}
