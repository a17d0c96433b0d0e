/*
 * Exercises RN mode, mostly on a rebuilt level 1: Level turns its map into a no-pair checkerboard,
 * draws the given rows over the bottom and sets the move limit and a single goal. Enter then opens
 * the play scene directly with that level object. Taps go through the board camera as in the
 * puzzle tests, but Crush waits 120 frames. Outcomes come from the board's static clear event, and
 * a recursive solver, Clears, checks how many taps a generated board needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>
/// RN levels: the level list, the ready popup, the play scene, the board's rules, goals, items,
/// boosters and the continue.
/// </summary>
public class RNPlayTests
{
    /// <summary>
    /// Receives only the clear flag of each clear or fail; each test gets its own list.
    /// </summary>
    readonly List<bool> outcomes = new List<bool>();

    static RNBoardControl Board { get { return UnityEngine.Object.FindObjectOfType<RNBoardControl>(); } }

    static void Tap(int x, int y)
    {
        Input.Press(Board.cam.WorldToScreenPoint(RNBlockControl.Get(x, y).transform.position));
        Engine.RunFrames(1);
    }

    static void Crush(int x, int y)
    {
        Tap(x, y);
        Engine.RunFrames(120);
    }


    /// <summary>
    /// Builds a crush-block goal whose detail is the block number to crush; passing 58 targets that
    /// block just as passing 1 targets blue.
    /// </summary>
    static RNGoal Goal(int code, int count)
    {
        return new RNGoal { type = (int)GOAL_TYPE.CRUSH_BLOCK, detailType = code, targetValue = count };
    }

    /// <summary>
    /// Starts the game with level 1 rebuilt: a yellow/green checkerboard (no pairs) with the given
    /// rows drawn over its bottom (top row first, "-" keeps the checkerboard), no refill.
    /// </summary>
    LevelData Level(int moves, RNGoal goal, params string[] rows)
    {
        // Returns the live levelData[0] after TestHost.Start has loaded it, so callers can edit it
        // further before Enter reads it.
        TestHost.Start();
        RNBoardControl.onClearStage += (isClear, type) => outcomes.Add(isClear);
        LevelData level = DataContainer<Root>.Data.levelData[0];
        // Cell i is column i/9, row i%9, with colour 4 + (x + y) % 2, so neighbours always differ:
        // i = 1 (0,1) gives 5 and i = 10 (1,1) gives 4.
        byte[] map = Enumerable.Range(0, 81).Select(i => (byte)(4 + (i / 9 + i % 9) % 2)).ToArray();
        for (int r = 0; r < rows.Length; r++)
        {
            // Each row needs nine space-separated cells. Row r lands on y = rows.Length - 1 - r,
            // so with two rows the first string is y = 1 and the last is y = 0.
            string[] cells = rows[r].Split(' ');
            for (int x = 0; x < 9; x++)
                if (cells[x] != "-")
                    map[x * 9 + rows.Length - 1 - r] = byte.Parse(cells[x]);
        }
        level.blocker.mapData = map;
        level.createCondition.touch = 0;
        level.isRegeneration = false;
        // The move counter counts down from this limit: 20 before a crush and 19 after one.
        level.limitCondition.touchLimit = moves;
        level.goal = new[] { goal };
        return level;
    }

    static void Enter(LevelData level)
    {
        // Starts a new play on the given level object with the three trailing flags false; 150
        // frames let the board settle.
        Scene.ChangeTo("RNPlayScene", new object[] { RNPlaySceneHandler.PLAY_CONDITION.NEW, level, false, false, false });
        Engine.RunFrames(150);
    }

    [Fact]
    public void LevelOneFromTheListIsPlayedToAClearThatRecordsItsStarsAndUnlocksLevelTwo()
    {
        TestHost.Start();
        RNBoardControl.onClearStage += (isClear, type) => outcomes.Add(isClear);
        int bonuses = 0;
        // Counts how often the clear bonus event fires; a single clear should fire it exactly
        // once.
        RNBoardControl.onCompleteClearBonus += (stage, score, stars) => bonuses++;
        TestHost.Press("IntroScene", "OnClickRNStage");
        TestHost.Press("RNStage", "OnClickStage");
        TestHost.Press("RNReadyPopup", "OnClickPlay");
        Engine.RunFrames(120);
        // A greedy player of at most 20 taps that stops once the board disables input. Items rank
        // 1000, and a group ranks its size times ten plus one for blue, so four blues (41) beat
        // four reds (40) and any item beats any group.
        for (int taps = 0; taps < 20 && Board.EnableInput; taps++)
        {
            // An item, else the biggest group, blue (the goal) first.
            RNBlockControl best = Board.GetRemainBlocks().OrderByDescending(b => b.BlockType == RNBlockControl.BLOCK_TYPE.ITEM ? 1000
                : ((CrushBlockSet<RNBlockControl>)Board.GetMatchedBlocks(b)[0]).Count * 10 + (b.ColorType == 1 ? 1 : 0)).First();
            Crush(best.X, best.Y);
        }
        // Waits up to 900 frames, in steps of ten, for the result flow to leave the play scene.
        for (int frames = 0; frames < 900 && Scene.CurrentSceneName == "RNPlayScene"; frames += 10)
            Engine.RunFrames(10);

        Assert.Equal("RNStageScene", Scene.CurrentSceneName);
        Assert.Equal(1, bonuses);
        Assert.DoesNotContain(false, outcomes);
        LevelData[] levels = DataContainer<Root>.Data.levelData;
        Assert.True(levels[0].record.isClear);
        Assert.Equal(3, levels[0].record.starCount);
        Assert.False(levels[1].record.locked);
        RNStage[] items = Engine.Objects.Where(g => g.name == "RNStage" && g.activeInHierarchy).Select(g => g.GetComponent<RNStage>()).ToArray();
        // Of the four active entries, only the cleared level 1 and the newly unlocked level 2
        // accept taps.
        Assert.Equal(new[] { true, true, false, false }, items.Select(s => s.stageCollider.enabled));
        Assert.Equal("3/12", UnityEngine.Object.FindObjectOfType<RNStageSceneHandler>().clearInfoText.shownText);

        // A reload from the same save folder shows the stars, the unlock and the total star count
        // were saved.
        TestHost.Start(sameSaveFolder: true);
        levels = DataContainer<Root>.Data.levelData;
        Assert.Equal(3, levels[0].record.starCount);
        Assert.False(levels[1].record.locked);
        Assert.Equal(3, DataContainer<Root>.Data.gameData.record.rnTotalStarCount);
    }

    [Fact]
    public void AGroupOfThreeScoresSpendsAMoveAndDropsTheColumnsAboveWhileALonePieceChangesNothing()
    {
        // The three 3s fill row 0 of columns 0 to 2; (4,4) belongs to the checkerboard and has no
        // pair.
        Enter(Level(20, Goal(1, 50), "3 3 3 - - - - - -"));
        RNBlockControl lone = RNBlockControl.Get(4, 4);
        Crush(4, 4);
        Assert.Equal(0, Board.StageScore);
        Assert.Equal(20, Board.TouchCnt);
        // A lone tap changes nothing: no score, no move spent and the same object still in place.
        Assert.Same(lone, RNBlockControl.Get(4, 4));

        // Held to check that each block from row 1 drops one cell; with no refill, row 8 of
        // columns 0 to 2 ends empty while column 3 keeps its top.
        RNBlockControl[] above = Enumerable.Range(0, 3).Select(x => RNBlockControl.Get(x, 1)).ToArray();
        Crush(1, 0);
        Assert.Equal(120, Board.StageScore);
        Assert.Equal(19, Board.TouchCnt);
        for (int x = 0; x < 3; x++)
        {
            Assert.Same(above[x], RNBlockControl.Get(x, 0));
            Assert.Null(RNBlockControl.Get(x, 8));
        }
        Assert.NotNull(RNBlockControl.Get(3, 8));
        Assert.Empty(outcomes);
    }

    [Fact]
    public void GroupsOfFiveSevenAndNineBecomeTheStarTheBigbangAndTheUfo()
    {
        // Top string first, so blue fills y = 8, seven 6s sit at y = 4, a red pair at y = 2 and
        // five 3s at y = 0. Crushing from the top down keeps the lower groups at their
        // coordinates.
        Enter(Level(20, Goal(1, 50),
            "1 1 1 1 1 1 1 1 1", "- - - - - - - - -", "- - - - - - - - -", "- - - - - - - - -",
            "6 6 6 6 6 6 6 - -", "- - - - - - - - -", "- - - - - - - 2 2", "- - - - - - - - -",
            "3 3 3 3 3 - - - -"));
        Crush(4, 8);
        // Nine make a UFO at the tapped cell, keeping the group's colour.
        Assert.Equal(RNBlockControl.BLOCK_ITEM.UFO, RNBlockControl.Get(4, 8).BlockItem);
        Assert.Equal(1, RNBlockControl.Get(4, 8).ColorType);
        Crush(3, 4);
        Assert.Equal(RNBlockControl.BLOCK_ITEM.BIGBANG, RNBlockControl.Get(3, 4).BlockItem);
        Crush(2, 0);
        Assert.Contains(RNBlockControl.Get(2, 0).BlockItem, new[] { RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL, RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW });
        // Three crushes spend three of the twenty moves.
        Assert.Equal(17, Board.TouchCnt);
    }

    [Fact]
    public void RunningOutOfMovesFailsAContinueGivesFiveMovesAndAQuitCountsAStraightFail()
    {
        // One move; pairs of 2s at columns 0 and 1 and of 6s at columns 7 and 8.
        LevelData level = Level(1, Goal(1, 50), "2 2 - - - - - 6 6");
        Enter(level);
        Crush(0, 0);
        RNPlaySceneHandler play = UnityEngine.Object.FindObjectOfType<RNPlaySceneHandler>();
        Assert.Equal(new[] { false }, outcomes);
        Assert.True(play.continuePanel.activeSelf);
        Assert.Equal(RNBoardControl.STATE.PAUSE, Board.State);

        // Continue restores five moves; the pair of 6s then spends one and scores 80.
        TestHost.Press("RNPlayScene", "OnClickContinue");
        Assert.Equal(5, Board.TouchCnt);
        Crush(7, 0);
        Assert.Equal(4, Board.TouchCnt);
        Assert.Equal(80, Board.StageScore);

        // The same level object still has one move, so this play fails too; quitting from the
        // continue panel counts it as a straight fail, and only this quit is expected in the
        // count.
        Enter(level);
        Crush(0, 0);
        TestHost.Press("RNPlayScene", "OnClickQuit");
        Assert.Equal("RNStageScene", Scene.CurrentSceneName);
        Assert.Equal(1, level.StraightFailCount);
        Assert.Equal(new[] { false, false }, outcomes);
    }

    [Fact]
    public void TheHammerCrushesOnePieceForNoMoveAndTheBigbangBoosterPlacesOneBigbang()
    {
        LevelData level = Level(20, Goal(1, 50), "3 3 - - - - - - -");
        level.item = new RNItem { isHammer = true };
        Wallet.Gain("itemhammer", 1);
        Enter(level);
        // Slot 2 leaves item mode at NONE, while the hammer slot 1 enters HAMMER.
        TestHost.Press("RNPlayScene", "OnClickItem", 2);
        Assert.Equal(RNBoardControl.ITEM_MODE.NONE, Board.ItemMode);
        TestHost.Press("RNPlayScene", "OnClickItem", 1);
        Assert.Equal(RNBoardControl.ITEM_MODE.HAMMER, Board.ItemMode);
        RNBlockControl lone = RNBlockControl.Get(4, 4);
        Crush(4, 4);
        // An X of -1 is what these tests expect of a block taken off the board; the block above
        // drops into (4,4).
        Assert.Equal(-1, lone.X);
        Assert.NotSame(lone, RNBlockControl.Get(4, 4));
        Assert.Equal(20, Board.TouchCnt);
        Assert.Equal(0, Wallet.GetItemCount("itemhammer"));
        Assert.Equal(RNBoardControl.ITEM_MODE.NONE, Board.ItemMode);

        // A fresh start with a fresh save and level 1's own data; both booster slots are pressed,
        // but only the bigbang was stocked.
        TestHost.Start();
        Wallet.Gain("boosterbigbang", 1);
        Scene.ChangeTo("RNStageScene");
        TestHost.Press("RNStage", "OnClickStage");
        TestHost.Press("RNReadyPopup", "OnClickBooster", 0);
        TestHost.Press("RNReadyPopup", "OnClickBooster", 1);
        TestHost.Press("RNReadyPopup", "OnClickPlay");
        Engine.RunFrames(240);
        // Exactly one item is expected on the board, the bigbang, and the stocked booster is
        // spent.
        Assert.Equal(new[] { RNBlockControl.BLOCK_ITEM.BIGBANG }, Board.GetRemainBlocks().Where(b => b.BlockType == RNBlockControl.BLOCK_TYPE.ITEM).Select(b => b.BlockItem));
        Assert.Equal(0, Wallet.GetItemCount("boosterbigbang"));
    }

    [Fact]
    public void ATeleportCarriesEveryBlockOfTheColumnAboveItsOutCellBelowItsInCell()
    {
        // Four blues in column 4 at rows 0 to 3, the in-teleporter at (4,3) and the out-teleporter
        // at (4,6), with layer value 3 on rows 4 and 5 between them.
        LevelData level = Level(20, Goal(1, 50), "- - - - 1 - - - -", "- - - - 1 - - - -", "- - - - 1 - - - -", "- - - - 1 - - - -");
        level.isRegeneration = true;
        level.layer.mapData[4 * 9 + 4] = level.layer.mapData[4 * 9 + 5] = 3;
        level.inTelePorterMap.mapData[4 * 9 + 3] = 1;
        level.outTelePorterMap.mapData[4 * 9 + 6] = 1;
        Enter(level);
        RNBlockControl[] above = Enumerable.Range(6, 3).Select(y => RNBlockControl.Get(4, y)).ToArray();
        Crush(4, 0);
        // The blocks from rows 6 to 8 end at rows 0 to 2, passing from the out cell to below the
        // in cell.
        Assert.Equal(above, Enumerable.Range(0, 3).Select(y => RNBlockControl.Get(4, y)));
    }

    [Fact]
    public void AnItemMadeFromABigGroupMovesItsGenerateBombGoal()
    {
        // Nine blues in a row make a UFO, as in the group-size test, and that is expected to meet
        // the goal with detail 24 in one tap.
        Enter(Level(20, new RNGoal { type = (int)GOAL_TYPE.GENERATE_BOMB, detailType = 24, targetValue = 1 },
            "1 1 1 1 1 1 1 1 1"));
        Crush(4, 0);
        Assert.Equal(new[] { true }, outcomes);
    }

    [Fact]
    public void AGroupOfNMeetsAnInOneCrushGoalOfNWhileSmallerCrushesAddingUpToNDoNot()
    {
        // Two pairs and a trio of blue, split by checkerboard cells in columns 2 and 5.
        RNGoal once = Goal(1, 3);
        once.isOnce = true;
        Enter(Level(20, once, "1 1 - 1 1 - 1 1 1"));
        Crush(0, 0);
        // Four blues are crushed across two taps, yet no single crush reaches three, so the goal
        // stays open.
        Crush(3, 0);
        Assert.Empty(outcomes);
        Crush(7, 0);
        Assert.Equal(new[] { true }, outcomes);

        outcomes.Clear();
        // Pair at columns 0 and 1, trio at 3 to 5, each cell on layer 1; the pair clears only two
        // layer cells, while the trio's three meet the goal.
        LevelData level = Level(20, new RNGoal { type = (int)GOAL_TYPE.CRUSH_LAYER, detailType = 1, targetValue = 3, isOnce = true },
            "3 3 - 3 3 3 - - -");
        foreach (int x in new[] { 0, 1, 3, 4, 5 })
            level.layer.mapData[x * 9] = 1;
        Enter(level);
        Crush(0, 0);
        Assert.Empty(outcomes);
        Crush(4, 0);
        Assert.Equal(new[] { true }, outcomes);
    }

    [Fact]
    public void TwoMergedTwoStageMoonsLeaveAHalfMoonThatTheNextTapMakesFull()
    {
        Enter(Level(20, Goal(58, 1), "59 59 58 - - - - - -"));
        Crush(1, 0);
        // After the first tap the block at (1,0) is expected to carry number 58, the goal's block,
        // yet the goal is still open.
        Assert.Equal(58, RNBlockControl.Get(1, 0).BlockNum);
        Assert.Empty(outcomes);
        Crush(1, 0);
        Assert.Equal(new[] { true }, outcomes);
    }

    /// <summary>Clears a board with gravity in at most n taps (a search over the groups).</summary>
    static bool Clears(byte[] board, int n)
    {
        // An empty board counts as cleared even with no taps left.
        if (board.All(c => c == 0))
            return true;
        // Shared across start cells, so each group is explored once, from its lowest index.
        var seen = new HashSet<int>();
        // Once n reaches 0 the loop never runs and the call returns false for a board that still
        // holds blocks.
        for (int start = 0; start < 81 && n > 0; start++)
        {
            if (board[start] == 0 || seen.Contains(start))
                continue;
            var group = new List<int> { start };
            seen.Add(start);
            // A flood fill in column-major order: ±9 is the next column, and ±1 is guarded to stay
            // in the same column, so index 17 (1,8) has no +1 neighbour.
            for (int k = 0; k < group.Count; k++)
                foreach (int j in new[] { group[k] - 9, group[k] + 9, group[k] % 9 > 0 ? group[k] - 1 : -1, group[k] % 9 < 8 ? group[k] + 1 : -1 })
                    if (j >= 0 && j < 81 && board[j] == board[start] && seen.Add(j))
                        group.Add(j);
            // Single blocks cannot be tapped.
            if (group.Count < 2)
                continue;
            // Gravity packs each column's remaining blocks down to row 0 in their order; columns
            // never shift sideways.
            byte[] next = new byte[81];
            for (int x = 0; x < 9; x++)
            {
                byte[] column = Enumerable.Range(x * 9, 9).Where(i => !group.Contains(i) && board[i] != 0).Select(i => board[i]).ToArray();
                Array.Copy(column, 0, next, x * 9, column.Length);
            }
            // Depth-first over every group, so the cost grows quickly with n; the small n used
            // here keeps it short.
            if (Clears(next, n - 1))
                return true;
        }
        return false;
    }

    [Fact]
    public void TheGeneratorMakesA81CellBoardOfTheColoursThatNTapsClear()
    {
        Engine.Reset();
        // Colour indices 0, 2 and 4 are expected to come out as block colours 1, 3 and 5.
        byte[] board = RNGenerator.Make(new[] { 0, 2, 4 }, 3, true);
        Assert.Equal(81, board.Length);
        Assert.Equal(0, RNGenerator.lastHoleCnt);
        Assert.Subset(new HashSet<byte> { 1, 3, 5 }, new HashSet<byte>(board));
        // Clearable in three taps but not in two, so exactly three are needed.
        Assert.True(Clears(board, 3));
        Assert.False(Clears(board, 2));
    }

    [Fact]
    public void ACandyJarFilledWithNoGoalForItGoesBackToThePoolAndComesBackAsAPlainBlockTheHammerCrushes()
    {
        // Column 3 holds pairs 1, 3, 6 and 4 from the bottom, column 5 four 5s under five 1s, and
        // the jar 63 sits at (4,0) between them.
        LevelData level = Level(20, Goal(1, 50),
            "- - 2 2 2 1 2 - -", "- - 2 4 2 1 2 - -", "- - 2 4 2 1 2 - -", "- - 2 6 2 1 2 - -", "- - 2 6 2 1 2 - -",
            "- - 2 3 2 5 2 - -", "- - 2 3 2 5 2 - -", "- - 2 1 2 5 2 - -", "- - 2 1 63 5 2 - -");
        level.isRegeneration = true;
        level.item = new RNItem { isHammer = true };
        Wallet.Gain("itemhammer", 1);
        Enter(level);
        RNBlockControl jar = RNBlockControl.Get(4, 0);
        // Four taps at (3,0) crush column 3's pairs in turn, and the tap at (5,0) crushes the four
        // 5s, all beside the jar.
        foreach (int x in new[] { 3, 3, 3, 3, 5 })
            Crush(x, 0);
        Assert.Equal(RNBlockControl.BLOCK_TYPE.BLOCK, jar.BlockType);
        // The same jar object is expected back as a plain block, registered at its own
        // coordinates.
        Assert.Same(jar, RNBlockControl.Get(jar.X, jar.Y));

        TestHost.Press("RNPlayScene", "OnClickItem", 1);
        Crush(jar.X, jar.Y);
        Assert.Equal(0, Wallet.GetItemCount("itemhammer"));
    }

    [Fact]
    public void ABrokenCakeGoesBackToThePool()
    {
        // Cake pieces 71 to 74 fill (7,0) to (8,1), next to column 6's pairs 2, 3, 6 and 1 from
        // the bottom.
        Enter(Level(20, Goal(1, 50), "- - - - - - 1 - -", "- - - - - - 1 - -", "- - - - - - 6 - -", "- - - - - - 6 - -",
            "- - - - - - 3 - -", "- - - - - - 3 - -", "- - - - - - 2 74 71", "- - - - - - 2 73 72"));
        RNBlockControl[] cake = { RNBlockControl.Get(7, 0), RNBlockControl.Get(8, 0), RNBlockControl.Get(7, 1), RNBlockControl.Get(8, 1) };
        for (int taps = 0; taps < 4; taps++)
            Crush(6, 0);
        Engine.RunFrames(60);
        // After the extra frames, every piece is off the board and none is still marked in use by
        // the pool.
        Assert.All(cake, c => Assert.Equal(-1, c.X));
        Assert.Empty(BMPool.GetUsingItems<RNBlockControl>().Intersect(cake.Select(c => c.gameObject)));
    }

    [Fact]
    public void AnIcePopMakerHitByTwoQuickTapsInOneTurnStillFires()
    {
        // Column 3 holds pairs 1, 3 and 2 from the bottom, the maker 86 sits at (4,0) and a pair
        // of 6s at column 5.
        Enter(Level(20, Goal(1, 50), "- - - 2 - - - - -", "- - - 2 - - - - -", "- - - 3 - - - - -", "- - - 3 - - - - -",
            "- - - 1 - 6 - - -", "- - - 1 86 6 - - -"));
        RNBlockControl maker = RNBlockControl.Get(4, 0);
        Crush(3, 0);
        Crush(3, 0);
        // Two crushes beside it bring its life down to 1.
        Assert.Equal(1, maker.Life);
        // Both taps land one frame apart, in the same turn, from each side of the maker.
        Tap(3, 0);
        Tap(5, 0);
        Engine.RunFrames(180);
        // It still fires: life resets to 3 and three pieces numbered 32 are expected on the board.
        Assert.Equal(3, maker.Life);
        Assert.Equal(3, Board.GetRemainBlocks().Count(b => b.BlockNum == 32));
    }

    [Fact]
    public void AHammerAfterAnItemCrashShowsItsGlow()
    {
        LevelData level = Level(20, Goal(1, 50), "24 - - - - - - - -");
        level.item = new RNItem { isHammer = true };
        Wallet.Gain("itemhammer", 1);
        Enter(level);
        // A lone item tap fires it, so the hammer is used after an item crash.
        Crush(0, 0);
        TestHost.Press("RNPlayScene", "OnClickItem", 1);
        Tap(4, 4);
        Engine.RunFrames(10);
        // Exactly one crash effect in use has its glow active, and that one must also show the ice
        // glow.
        RNBlockCrash glow = BMPool.GetUsingItems<RNBlockCrash>().Select(g => g.GetComponent<RNBlockCrash>()).Single(c => c.blockGlow.activeSelf);
        Assert.True(glow.blockGlowIce.gameObject.activeSelf);
    }

    [Fact]
    public void ALevelWithFiveGoalsPlaysWithTheFirstFourShown()
    {
        LevelData level = Level(20, Goal(1, 50), "3 3 3 - - - - - -");
        level.goal = new[] { Goal(1, 50), Goal(2, 50), Goal(3, 50), Goal(4, 50), Goal(5, 50) };
        Enter(level);
        Crush(1, 0);
        Assert.Equal(19, Board.TouchCnt);
        // The trio of 3s lowers the third goal to 47; only four goals are shown, so the fifth
        // label stays empty.
        Assert.Equal(new[] { "50", "50", "47", "50", "" }, UnityEngine.Object.FindObjectOfType<RNClearMission>().missionCounts.Take(5).Select(t => t.text));
    }

    static bool IsCheckerboard()
    {
        // Plain blocks still match the starting checkerboard formula, so true means no reshuffle
        // happened; items are left out.
        return Board.GetRemainBlocks().Where(b => b.BlockType == RNBlockControl.BLOCK_TYPE.BLOCK).All(b => b.BlockNum == 4 + (b.X + b.Y) % 2);
    }

    [Fact]
    public void ALoneItemIsAMoveSoTheBoardIsNotReshuffledEvenWithACagedItemAfterIt()
    {
        // Crushing the pair at column 8 leaves a lone item at (0,0) as the only possible move.
        Enter(Level(20, Goal(1, 50), "- - - - - - - - 3", "23 - - - - - - - 3"));
        Crush(8, 0);
        Assert.True(IsCheckerboard());

        LevelData level = Level(20, Goal(1, 50), "- - - - - - - - 3", "23 - - - - 21 - - 3");
        // Layer values 1 and 2 under the items at (0,0) and (5,0).
        level.layer.mapData[0] = 1;
        level.layer.mapData[5 * 9] = 2;
        Enter(level);
        Crush(8, 0);
        Assert.True(IsCheckerboard());
    }

    [Fact]
    public void MultiColourBlockersOnTheStartingBoardUseUpTheirSpawnersBudget()
    {
        // Blockers 46 and 47 at columns 0 and 8, with a trio of 3s between them to set off a
        // refill.
        LevelData level = Level(20, Goal(1, 50), "46 - - 3 3 3 - - 47");
        level.isRegeneration = true;
        level.blockerSpawnDataArray = new[] { new BlockerSpawnData { blockNum = 46, allowMultiColor = true, maxAlive = 9, spawnCount = 3,
            minLife = 1, maxLife = 1, spawnLimit = 2, isSpawnColumn = Enumerable.Repeat(true, 9).ToArray() } };
        Enter(level);
        Crush(4, 0);
        // Only the two starting blockers are expected; with spawnLimit 2 they use the whole
        // budget, so the refill adds none.
        Assert.Equal(2, Board.GetRemainBlocks().Count(b => b.BlockBlocker == RNBlockControl.BLOCK_BLOCKER.SHININGCUBE));
    }
}
