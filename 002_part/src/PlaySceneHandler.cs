using UnityEngine;

/// <summary>
/// The play scene of the classic board ("PlayScene"): puzzle stages and episodes. The parameter is
/// object[]{ PLAY_CONDITION, PLAY_MODE, then an int stage for PUZZLE }. The board's events and
/// messages come here in both modes; each reaction picks its mode.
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

    private PLAY_CONDITION condition;
    private PLAY_MODE mode;
    private int stage;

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
        }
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
        ShowScore();
    }

    private void OnCompletePopAnimation(int blockCount)
    {
        scoreLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Raised by the board in episodes only (BoardControl.BecomeStable).
    /// </summary>
    private void OnBecomeStable(bool isStable)
    {
    }

    /// <summary>
    /// A puzzle ends when no group is left: cleared when the board is empty, failed otherwise.
    /// </summary>
    private void OnClearStage(bool isClear)
    {
        if (mode != PLAY_MODE.PUZZLE)
            return;

        board.QuitGame(isClear);
        if (isClear)
            ClearPuzzle();
        else
            failInfo.SetActive(true);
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
    }

    private void OnEscape()
    {
        OnClickExit();
    }
}
