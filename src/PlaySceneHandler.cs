using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// The play scene of the classic board ("PlayScene"): puzzle stages and episodes. The parameter is
/// object[]{ PLAY_CONDITION, PLAY_MODE, then an int stage for PUZZLE, the EpisodePackage for an
/// EPISODE (none for a LOAD: the saved episode) }. The board's events and messages come here in
/// both modes; each reaction picks its mode.
/// </summary>
public class PlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    public enum PLAY_CONDITION { NEW, LOAD, CONTINUE, NEXT }

    public enum PLAY_MODE { EPISODE, PUZZLE }

    public BoardControl board;
    public StartInfo startInfo;
    public tk2dTextMesh scoreText;
    public tk2dTextMesh touchText;
    /// <summary>The score of the group being popped, over the tapped block.</summary>
    public tk2dTextMesh scoreLabel;
    /// <summary>"No more moves", with the retry and exit buttons.</summary>
    public GameObject failInfo;
    public BlockerMission blockerMission;
    /// <summary>The bonus goal of the stage (a chain of one colour), when it has one.</summary>
    public EpisodeMission episodeMission;
    /// <summary>Shown when a move-limited episode has few moves left.</summary>
    public GameObject moveWarning;

    private PLAY_CONDITION condition;
    private PLAY_MODE mode;
    private int stage;
    private Data.EpisodePackage package;

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        object[] parameters = (object[])param;
        condition = (PLAY_CONDITION)parameters[0];
        mode = (PLAY_MODE)parameters[1];

        BoardControl.onComputeScore += OnComputeScore;
        BoardControl.onCompletePopAnimation += OnCompletePopAnimation;
        BoardControl.onClearStage += OnClearStage;
        BoardControl.onBecomeStable += OnBecomeStable;
        BoardControl.onTouchedBlock += OnTouchedBlock;

        scoreLabel.gameObject.SetActive(false);
        failInfo.SetActive(false);
        startInfo.Init();

        // Taps wait for the stage intro and the blocks' entrance (OnCompleteMarchingBlock).
        board.EnableInput = false;
        board.PlayMode = mode;

        switch (mode)
        {
            case PLAY_MODE.PUZZLE:
                EnterPuzzle((int)parameters[2]);
                break;
            case PLAY_MODE.EPISODE:
                EnterEpisode(parameters.Length > 2 ? (Data.EpisodePackage)parameters[2] : GetSavedEpisode());
                break;
        }
    }

    /// <summary>
    /// The episode whose game was left unfinished, or null; of two, the one saved last (OnBecomeStable).
    /// </summary>
    public static Data.EpisodePackage GetSavedEpisode()
    {
        var saved = DataContainer<Data.Root>.Data.episodePackage.Where(p => p.record.bakedBlocks != null);
        return saved.FirstOrDefault(p => p.num == PlayerPrefs.GetInt("LastEpisode")) ?? saved.FirstOrDefault();
    }

    public void OnLeaveScene()
    {
        BoardControl.onComputeScore -= OnComputeScore;
        BoardControl.onCompletePopAnimation -= OnCompletePopAnimation;
        BoardControl.onClearStage -= OnClearStage;
        BoardControl.onBecomeStable -= OnBecomeStable;
        BoardControl.onTouchedBlock -= OnTouchedBlock;

        // A game left unfinished ends as a fail; the blocks go back to the pool before the scene
        // that holds them goes.
        board.QuitGame(false);
        board.StopAllBlockAction();
        board.ResetBoard();
    }

    private void EnterPuzzle(int _stage)
    {
        stage = _stage;
        board.InitGame(condition, stage);
        board.NewPuzzleGame();
        ShowScore();
        startInfo.Set("Clear all the blocks", stage);
    }

    private void EnterEpisode(Data.EpisodePackage _package)
    {
        package = _package;
        board.SetBlockerMission(blockerMission);
        board.PrevBestStage = package.record.bestStage;
        board.InitGameForEpisode(condition, package);
        if (condition == PLAY_CONDITION.LOAD)
            board.LoadGame(false);
        else
            board.NewGame(condition == PLAY_CONDITION.CONTINUE);
        StartEpisodeStage();
    }

    /// <summary>The stage's goals and intro; the blocks march in after it.</summary>
    private void StartEpisodeStage()
    {
        board.CreateClearConditionForEpisode(condition);
        var chain = board.clearConditions.OfType<CrushChainBlock>().FirstOrDefault();
        episodeMission.gameObject.SetActive(chain != null);
        if (chain != null)
            episodeMission.Set(chain.Color.ToString(), chain.Count);
        moveWarning.SetActive(false);
        ShowScore();
        startInfo.Init();
        startInfo.SetEpisode(string.Format("Target {0:N0}", board.TargetScore), board.StageNum, package, board.touchLimit, blockerMission);
    }

    private void ShowScore()
    {
        scoreText.text = board.TotalScore.ToString();
        scoreText.Commit();
        touchText.text = board.TouchCnt.ToString();
        touchText.Commit();
    }

    // =============================================================================== //
    // The board's events
    // =============================================================================== //

    private void OnComputeScore(int totalScore, int blockCount)
    {
        ShowScore();
    }

    private void OnTouchedBlock(int blockCount)
    {
        if (mode == PLAY_MODE.EPISODE)
            CheckGoals();
        ShowScore();
    }

    /// <summary>
    /// A goal reached by the last pop is done; a chain goal pays its score and coin bonus.
    /// </summary>
    private void CheckGoals()
    {
        foreach (var goal in board.clearConditions.Where(g => !g.Completed && g.IsClear(board.clearInfo)))
        {
            goal.Complete();
            var chain = goal as CrushChainBlock;
            if (chain != null)
            {
                board.TotalScore += EpisodeHelper.GetScoreBonus(chain.Count);
                PriveLio.Wallet.Gain("coin", EpisodeHelper.GetCoinBonus(chain.Count));
                PriveLio.Wallet.Save();
                episodeMission.ShowBurn(true);
            }
        }
    }

    private void OnCompletePopAnimation(int blockCount)
    {
        scoreLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Raised by the board in episodes only (BoardControl.BecomeStable), after each move has
    /// settled: the game in progress is saved so that it can be resumed (LOAD), and the stage's
    /// score is kept under the keys that BoardControl (CONTINUE) and StartInfo (best) read.
    /// </summary>
    private void OnBecomeStable(bool isStable)
    {
        var record = package.record;
        var baked = board.Board2Byte();
        record.bakedBlocks = (byte[])baked[0];
        record.bakedBlockerLifes = (byte[])baked[1];
        record.bakedLayeredBlocks = board.LayeredBoard2Byte();
        record.blockerMissions = blockerMission.BlockerMissionToString();
        record.usedTouchCnt = board.UsedTouchCnt;
        record.usedTime = board.UsedTimerCntForLog;
        record.usedItems = board.usedItems;
        record.stageScore = board.StageScore;
        record.score = board.TotalScore;
        record.stage = board.StageNum;
        record.goal = OpenGoals();
        package.SaveContext();

        string key = package.num == 0 ? string.Format("Stage{0}", board.StageNum)
            : string.Format("Episode{0}_Stage{1}", package.num, board.StageNum);
        PlayerPrefs.SetInt(key + "_Score", board.TotalScore);
        if (board.TotalScore > PlayerPrefs.GetInt(key + "_BestScore", 0))
            PlayerPrefs.SetInt(key + "_BestScore", board.TotalScore);
        PlayerPrefs.SetInt("LastEpisode", package.num);
        PlayerPrefs.Save();
    }

    /// <summary>The goals not reached yet, as BoardControl.CreateClearCondition reads them back.</summary>
    private Data.Goal OpenGoals()
    {
        var goal = new Data.Goal();
        foreach (var c in board.clearConditions.Where(g => !g.Completed))
        {
            if (c is ClearScore score)
                goal.targetScore = score.Score;
            else if (c is CrushChainBlock chain)
                SetColorCount(chain.Color, chain.Count, ref goal.redBlock, ref goal.blueBlock, ref goal.yellowBlock, ref goal.purpleBlock, ref goal.greenBlock);
            else if (c is AccumulationBlock sum)
                SetColorCount(sum.Color, sum.Count, ref goal.accumulationRedBlock, ref goal.accumulationBlueBlock,
                    ref goal.accumulationYellowBlock, ref goal.accumulationPurpleBlock, ref goal.accumulationGreenBlock);
        }
        return goal;
    }

    private static void SetColorCount(BlockControl.BLOCK_COLOR color, int count, ref int red, ref int blue, ref int yellow, ref int purple, ref int green)
    {
        switch (color)
        {
            case BlockControl.BLOCK_COLOR.RED: red = count; break;
            case BlockControl.BLOCK_COLOR.BLUE: blue = count; break;
            case BlockControl.BLOCK_COLOR.YELLOW: yellow = count; break;
            case BlockControl.BLOCK_COLOR.PURPLE: purple = count; break;
            case BlockControl.BLOCK_COLOR.GREEN: green = count; break;
        }
    }

    /// <summary>
    /// A puzzle ends when no group is left: cleared when the board is empty, failed otherwise.
    /// </summary>
    private void OnClearStage(bool isClear)
    {
        if (mode == PLAY_MODE.EPISODE)
        {
            EndEpisodeStage(isClear);
            return;
        }

        board.QuitGame(isClear);
        if (isClear)
            ClearPuzzle();
        else
            failInfo.SetActive(true);
    }

    /// <summary>
    /// An episode stage ends when a score stage has no move left (cleared when the score reached
    /// the stage's target), when a blocker mission is complete, or when the moves run out or a move
    /// bomb goes off. The first outcome ends the stage (QuitGame leaves the board at NONE).
    /// </summary>
    private void EndEpisodeStage(bool isClear)
    {
        if (board.State == BoardControl.STATE.NONE)
            return;
        if (isClear && package.isScoreGame)
            isClear = board.TotalScore >= board.TargetScore;
        board.QuitGame(isClear);
        StartCoroutine(isClear ? CoNextStage() : CoGameOver());
    }

    private IEnumerator CoNextStage()
    {
        BMSoundHelper.Play("stage_clear");
        yield return new WaitForSeconds(1f);
        board.EnableInput = false;
        condition = PLAY_CONDITION.NEXT;
        board.InitGameForEpisode(condition, package);
        board.NewGame();
        StartEpisodeStage();
    }

    /// <summary>
    /// Records the best score and stage (a new best stage opens the episodes that unlock from this
    /// one) and the game over, reports the achievements not reported yet, then shows the result.
    /// </summary>
    private IEnumerator CoGameOver()
    {
        BMSoundHelper.Play("gameover");
        yield return new WaitForSeconds(1f);
        var record = package.record;
        int prevBestScore = record.bestScore;
        int prevBestStage = record.bestStage;
        record.gameOverCnt++;
        record.bestScore = Mathf.Max(prevBestScore, board.TotalScore);
        record.bestStage = Mathf.Max(prevBestStage, board.StageNum);
        package.SaveContext();
        if (record.bestStage > prevBestStage)
            Director.UnlockEpisodeFromMe(package);
        AchievementReporter.Report(false);
        Scene.ChangeTo("ResultScene", new object[] { board.TotalScore, board.StageNum, prevBestScore, prevBestStage, package });
    }

    /// <summary>
    /// Opens the next stage, counts a stage's first clear, saves, and shows the clear popup, whose
    /// button goes back to the list.
    /// </summary>
    private void ClearPuzzle()
    {
        var data = DataContainer<Data.Root>.Data;
        var puzzles = data.modeData.puzzle;
        if (stage < puzzles.Length && puzzles[stage].record.locked)
        {
            puzzles[stage].record.locked = false;
            puzzles[stage].SaveContext();
        }

        // Stages open in order, so a stage past the best one is cleared for the first time.
        var record = data.gameData.record;
        if (stage > record.bestPuzzleStage)
        {
            LeaderBoardReporter.ReportPuzzleStage(stage, record.bestPuzzleStage);
            record.bestPuzzleStage = stage;
            record.totalPuzzleClearCount++;
        }
        LeaderBoardReporter.ReportPuzzleScore(record.totalPuzzleScore + board.TotalScore, record.totalPuzzleScore);
        record.totalPuzzleScore += board.TotalScore;
        data.gameData.SaveContext();

        BMSoundHelper.Play("stage_clear");
        Scene.ShowPopup("ClearPopup", new object[] { stage, board.TotalScore }, null);
    }

    // =============================================================================== //
    // Messages from the board and the stage intro
    // =============================================================================== //

    private void OnCompleteAnimationStageStart()
    {
        board.MarchingBlocks();
    }

    private void OnCompleteMarchingBlock()
    {
        board.EnableInput = true;
    }

    /// <summary>
    /// parm: [0] the blocks popped so far, [1] the tapped block.
    /// </summary>
    private void ShowScoreLabel(object[] parm)
    {
        var count = (int)parm[0];
        scoreLabel.text = (count * count * 5).ToString();
        scoreLabel.Commit();
        scoreLabel.transform.position = ((BlockControl)parm[1]).transform.position;
        scoreLabel.gameObject.SetActive(true);
    }

    private void ShowScoreLabelFinal(object[] parm)
    {
        ShowScoreLabel(parm);
    }

    private void OnCompleteItemUse(BoardControl.ITEM_MODE itemMode)
    {
        board.SetItemMode(BoardControl.ITEM_MODE.NONE);
    }

    private void OnCancleItemUse(BoardControl.ITEM_MODE itemMode)
    {
        board.SetItemMode(BoardControl.ITEM_MODE.NONE);
    }

    /// <summary>After each move of a move-limited episode: the moves left, and a warning near the end.</summary>
    private void EpisodeShowWarning()
    {
        ShowScore();
        moveWarning.SetActive(board.TouchCnt <= 5);
    }

    /// <summary>
    /// parm: [0] the coins a penguin brought to the bottom row, [1] where it stands.
    /// </summary>
    private void OnGetCoin(object[] parm)
    {
        int coin = (int)parm[0];
        PriveLio.Wallet.Gain("coin", coin);
        PriveLio.Wallet.Save();
        GameObject popCoin = BMPool.GetItem("PopCoin", transform);
        popCoin.transform.position = (Vector3)parm[1];
        popCoin.GetComponent<PopCoin>().SetText(coin);
        TaskManager.DoSecondsAfter(() => BMPool.Abandon(popCoin), 1f);
    }

    // =============================================================================== //
    // Buttons
    // =============================================================================== //

    /// <summary>
    /// The paint item: the next tapped block opens the colour choice (PaintPopup).
    /// </summary>
    private void OnClickPaint()
    {
        BMSoundHelper.Play("button_click");
        board.SetItemMode(BoardControl.ITEM_MODE.PAINT);
    }

    private void OnClickRetry()
    {
        BMSoundHelper.Play("button_click");
        Scene.ChangeTo("PlayScene", new object[] { PLAY_CONDITION.NEW, PLAY_MODE.PUZZLE, stage });
    }

    private void OnClickExit()
    {
        BMSoundHelper.Play("button_click");
        if (mode == PLAY_MODE.PUZZLE)
            Scene.ChangeTo("StageScene", new object[] { PLAY_CONDITION.NEW, PLAY_MODE.PUZZLE });
        else
            Scene.ChangeTo("GroupScene");
    }

    private void OnEscape()
    {
        OnClickExit();
    }
}
