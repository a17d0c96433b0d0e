/*
 * Drives classic puzzle mode through the test host, from the stage list or straight into the play
 * scene with stage 1's map optionally rewritten. Taps project a block's world position through the
 * board camera to a screen point, so each press reaches the board through its own raycast. The
 * frame waits are ordered: one frame after a press, sixty more for a crush to settle, and three
 * hundred for a scene to load. The board's static clear event feeds a per-test list, and the
 * assertions read score, moves, block colours, popups and saved records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Classic puzzle stages: the list, the play scene in PUZZLE mode, the board, the paint and clear
/// popups.
/// </summary>
public class PuzzleTests
{
    /// <summary>
    /// Filled by the board's onClearStage event, true on a clear and false on a fail; xUnit builds
    /// a new instance for every test, so each test starts with an empty list.
    /// </summary>
    readonly List<bool> outcomes = new List<bool>();

    /// <summary>Starts the game and records each clear or fail the board raises.</summary>
    void Start(bool sameSaveFolder = false)
    {
        TestHost.Start(sameSaveFolder);
        // Subscribed after TestHost.Start and before any scene is entered, so the first outcome of
        // a play is never missed.
        BoardControl.onClearStage += outcomes.Add;
    }

    /// <summary>
    /// Searched again on every access, so after a retry or scene change it returns whichever board
    /// exists at that moment.
    /// </summary>
    static BoardControl Board { get { return UnityEngine.Object.FindObjectOfType<BoardControl>(); } }

    /// <summary>A press at the block's screen point, seen by the board's own raycast.</summary>
    static void Tap(int x, int y)
    {
        Input.Press(Board.cam.WorldToScreenPoint(BlockControl.Get(x, y).transform.position));
        Engine.RunFrames(1);
    }

    static void Crush(int x, int y)
    {
        Tap(x, y);
        // Tap only delivers the input; the extra sixty frames let the crush, the fall and the
        // column shift finish before anything is asserted.
        Engine.RunFrames(60);
    }


    /// <summary>Stage 1 with the given map (column-major, x * 10 + y), played from its start.</summary>
    void PlayStageOne(byte[] map = null)
    {
        Start();
        // Must run after Start has loaded the data and before the scene change reads it; a null
        // map keeps stage 1's own layout.
        if (map != null)
            DataContainer<Data.Root>.Data.modeData.puzzle[0].mapData = map;
        Scene.ChangeTo("PlayScene", new object[] { PlaySceneHandler.PLAY_CONDITION.NEW, PlaySceneHandler.PLAY_MODE.PUZZLE, 1 });
        Engine.RunFrames(300);
    }

    [Fact]
    public void StageOneFromTheListIsClearedUnlocksStageTwoAndCountsTheClear()
    {
        Start();
        TestHost.Press("IntroScene", "OnClickPuzzle");
        // Picks the active list entry labelled "1" and calls its click handler by message, the
        // same route a button takes.
        Engine.Objects.Where(g => g.name == "Stage" && g.activeInHierarchy)
            .First(g => g.GetComponent<Stage>().stageText.text == "1").SendMessage("OnClickStage");
        Engine.RunFrames(300);

        // On stage 1's own map these two taps are expected to clear it with a total of 1000.
        Crush(0, 0);
        Crush(0, 0);

        var data = DataContainer<Data.Root>.Data;
        Assert.Equal(new[] { true }, outcomes);
        Assert.Equal(1000, Board.TotalScore);
        Assert.Equal("ClearPopup", Scene.CurrentPopup());
        Assert.False(data.modeData.puzzle[1].record.locked);
        Assert.Equal(1, data.gameData.record.totalPuzzleClearCount);

        TestHost.Press("ClearPopup", "OnClickOk");
        Assert.Equal("StageScene", Scene.CurrentSceneName);
        Assert.Null(Scene.CurrentPopup());
        Assert.Equal("1/4", UnityEngine.Object.FindObjectOfType<StageSceneHandler>().clearInfoText.text);
        // Back on the stage list, all 100 blocks of the 10x10 board are expected to be back in the
        // pool.
        Assert.Equal(100, BMPool.Count("Block"));

        // Reloading the same save folder shows that the unlock and the clear count were saved, and
        // that stage 3 stays locked.
        Start(sameSaveFolder: true);
        data = DataContainer<Data.Root>.Data;
        Assert.False(data.modeData.puzzle[1].record.locked);
        Assert.True(data.modeData.puzzle[2].record.locked);
        Assert.Equal(1, data.gameData.record.totalPuzzleClearCount);
    }

    [Fact]
    public void AGroupOfThreeScores45TheColumnsCloseUpAndABoardWithNoGroupFails()
    {
        // Blue (1) x3 in column 0, red (2) x2 in column 1, a lone yellow (4) in column 3.
        var map = new byte[100];
        map[0] = map[1] = map[2] = 1;
        map[10] = map[11] = 2;
        map[30] = 4;
        PlayStageOne(map);

        // The three blues score 45. Column 0 empties, so red shifts from column 1 to column 0 and
        // the yellow from column 3 to column 1, since empty column 2 closes up as well.
        Crush(0, 1);
        Assert.Equal(45, Board.TotalScore);
        Assert.Equal(1, Board.TouchCnt);
        Assert.Equal(2, BlockControl.Get(0, 1).ColorType);
        Assert.Equal(4, BlockControl.Get(1, 0).ColorType);
        Assert.Null(BlockControl.Get(3, 0));
        Assert.Empty(outcomes);

        // The red pair adds 20 (45 and 20 both fit five times the square of the group size). Only
        // the lone yellow is left and no group remains, so the stage fails, nothing is counted and
        // stage 2 stays locked.
        Crush(0, 0);
        Assert.Equal(65, Board.TotalScore);
        Assert.Equal(new[] { false }, outcomes);
        Assert.True(GameObject.Find("PlayScene").GetComponent<PlaySceneHandler>().failInfo.activeSelf);
        Assert.Equal(0, DataContainer<Data.Root>.Data.gameData.record.totalPuzzleClearCount);
        Assert.True(DataContainer<Data.Root>.Data.modeData.puzzle[1].record.locked);

        // Retry rebuilds the same map, so the score is 0 again and the blue at the top of column 0
        // is back.
        TestHost.Press("PlayScene", "OnClickRetry");
        Engine.RunFrames(300);
        Assert.Equal(0, Board.TotalScore);
        Assert.Equal(1, BlockControl.Get(0, 2).ColorType);
    }

    [Fact]
    public void ThePaintItemRecoloursTheChosenBlock()
    {
        PlayStageOne();

        // Paint mode waits for a tap on a block, which opens the popup; picking a colour recolours
        // it and ends item mode.
        TestHost.Press("PlayScene", "OnClickPaint");
        Tap(2, 1);
        Assert.Equal("PaintPopup", Scene.CurrentPopup());
        TestHost.Press("PaintPopup", "OnClickColor", 3);
        Assert.Equal(3, BlockControl.Get(2, 1).ColorType);
        Assert.Equal(BoardControl.ITEM_MODE.NONE, Board.ItemMode);

        // The same colour cancels.
        TestHost.Press("PlayScene", "OnClickPaint");
        Tap(3, 1);
        TestHost.Press("PaintPopup", "OnClickColor", 1);
        // Expecting colour 1 afterwards means the tapped block already has colour 1 on stage 1's
        // own map.
        Assert.Equal(1, BlockControl.Get(3, 1).ColorType);
        Assert.Equal(BoardControl.ITEM_MODE.NONE, Board.ItemMode);
        Assert.False(Scene.IsPopupOpen());
    }

    [Fact]
    public void AUfoPairedWithAStarAndNoBlockOfItsColourLeftEndsTheMoveAndUnlocksTheScene()
    {
        // A blue UFO (24) beside a column star (21), a red pair (2) and a lone yellow (4).
        var map = new byte[100];
        map[0] = 24;
        map[10] = 21;
        map[20] = map[21] = 2;
        map[30] = 4;
        PlayStageOne(map);

        Crush(0, 0);
        // Item effects run longer than a plain crush, so extra frames pass before checking that
        // the scene input lock is released.
        Engine.RunFrames(120);
        Assert.False(Scene.IsLocked);
        // The UFO and star are gone and the red pair has shifted into column 0.
        Assert.Equal(2, BlockControl.Get(0, 1).ColorType);

        Crush(0, 0);
        // Only the pair scores, 20 in total, and the lone yellow leaves no group, so the move ends
        // in a fail.
        Assert.Equal(20, Board.TotalScore);
        Assert.Equal(new[] { false }, outcomes);
    }

    [Fact]
    public void ATapOnAColouredStardustSpendsNoMove()
    {
        // A blue stardust (50), cleared only by its neighbours, and a red pair (2).
        var map = new byte[100];
        map[0] = 50;
        map[10] = map[11] = 2;
        PlayStageOne(map);

        // The stardust stays and no move is counted.
        Crush(0, 0);
        Assert.Equal(0, Board.TouchCnt);
        Assert.Equal(BlockControl.BLOCK_BLOCKER.STARDUST, BlockControl.Get(0, 0).BlockBlocker);
        Assert.Empty(outcomes);
    }

    [Fact]
    public void AMoveBombHandedOutAgainAsAPlainBlockGreysWhenTappedAlone()
    {
        // A lone blue (1), a purple pair (3) and a red move bomb (41).
        var map = new byte[100];
        map[0] = 1;
        map[10] = map[11] = 3;
        map[20] = 41;
        PlayStageOne(map);
        // Held before the retry so the same object can be checked after the board is rebuilt; its
        // position is read again because it may change.
        var bomb = BlockControl.Get(2, 0);

        TestHost.Press("PlayScene", "OnClickRetry");
        Engine.RunFrames(300);
        Assert.Equal(BlockControl.BLOCK_TYPE.BLOCK, bomb.BlockType);
        Tap(bomb.X, bomb.Y);
        // With no matching neighbour, tapping it alone is expected to show the grey sprite.
        Assert.Equal("gray", bomb.blockImage.spriteName);
    }

    [Fact]
    public void TheHammerShowsItsGlowParticlesAfterAnItemCrash()
    {
        // A lone blue UFO (24), a red pair (2) and a yellow (4).
        var map = new byte[100];
        map[0] = 24;
        map[10] = map[11] = 2;
        map[20] = 4;
        PlayStageOne(map);

        Crush(0, 0);
        // Set on the board directly rather than through a button, then used on whatever block
        // dropped to (0,0).
        Board.SetItemMode(BoardControl.ITEM_MODE.ICE_HAMMER);
        Tap(0, 0);
        var crashes = BMPool.GetUsingItems<BlockCrash>().Select(g => g.GetComponent<BlockCrash>()).ToList();
        Assert.Equal(3, crashes.Count);
        // All three crash effects in use are expected to show the ice glow.
        Assert.All(crashes, c => Assert.True(c.blockGlowIce.gameObject.activeSelf));
    }

    [Fact]
    public void TheGeneratorMakesA10x10BoardOfTheGivenColoursAndLeavesTheRNBoard9x9()
    {
        Engine.Reset();
        // With 3 as the first argument, the board is expected to hold exactly colours 1 to 3;
        // RNGenerator with the same arguments gives a 9x9 board.
        var board = Generator.Make(3, 6, false);

        Assert.Equal(100, board.Length);
        Assert.Equal(new byte[] { 1, 2, 3 }, board.Distinct().OrderBy(c => c));
        Assert.Equal(81, RNGenerator.Make(3, 6, false).Length);
    }
}
