using UnityEngine;
using PriveLio;
using Data;

/// <summary>
/// The play scene of the RN board ("RNPlayScene"). The param is object[]{ PLAY_CONDITION, LevelData,
/// bool shooting star, bool bigbang, bool ufo } (the boosters chosen in the ready popup). A clear
/// plays the bonus and records the stars; a fail offers a continue; both end on the RN level list.
/// </summary>
public class RNPlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    public enum PLAY_CONDITION { NEW }

    public RNBoardControl board;
    public RNClearMission clearMission;

    /// <summary>The item buttons: hammer, row breaker, column breaker, UFO, paint.</summary>
    public RNItemInfo hammer;
    public RNItemInfo rowBreaker;
    public RNItemInfo colBreaker;
    public RNItemInfo ufo;
    public RNItemInfo paint;

    /// <summary>The panel offering a continue after a fail.</summary>
    public GameObject continuePanel;
    public tk2dTextMesh scoreText;

    private LevelData levelData;
    private bool[] boosters = new bool[3];
    private bool isEnd;
    private int movesSeen;
    private RNBoardControl.FAIL_TYPE failType;

    private RNItemInfo[] Items
    {
        get { return new[] { hammer, rowBreaker, colBreaker, ufo, paint }; }
    }

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        object[] p = (object[])param;
        levelData = (LevelData)p[1];
        for (int i = 0; i < boosters.Length; i++)
            boosters[i] = (bool)p[2 + i];
        isEnd = false;
        continuePanel.SetActive(false);

        RNBoardControl.onClearStage += OnClearStage;
        RNBoardControl.onCompleteClearBonus += OnCompleteClearBonus;
        RNBoardControl.onBecomeStable += OnBecomeStable;
        RNBoardControl.onComputeScore += OnComputeScore;
        RNBoardControl.onTouchedBlock += OnTouchedBlock;

        board.SetClearMission(clearMission);
        board.InitGame((PLAY_CONDITION)p[0], levelData);
        board.NewGame();
        OnComputeScore(0, null);
        SetItems();
        board.MarchingBlocks();
    }

    public void OnLeaveScene()
    {
        RNBoardControl.onClearStage -= OnClearStage;
        RNBoardControl.onCompleteClearBonus -= OnCompleteClearBonus;
        RNBoardControl.onBecomeStable -= OnBecomeStable;
        RNBoardControl.onComputeScore -= OnComputeScore;
        RNBoardControl.onTouchedBlock -= OnTouchedBlock;
        // The pieces go back to the pool before the scene is destroyed.
        board.StopAllBlockAction();
        board.ResetBoard();
    }

    /// <summary>
    /// The item buttons the level allows are active and show the wallet's count.
    /// </summary>
    private void SetItems()
    {
        RNItem allowed = levelData.item ?? new RNItem();
        bool[] isAllowed = { allowed.isHammer, allowed.isRowBreaker, allowed.isColBreaker, allowed.isUfo, allowed.isPaint };
        RNItemInfo[] items = Items;
        for (int i = 0; i < items.Length; i++)
        {
            items[i].itemMode = (RNBoardControl.ITEM_MODE)(i + 1);
            items[i].invenId = "item" + items[i].itemMode.ToString().ToLower().Replace("_", "");
            if (isAllowed[i])
                items[i].Activate();
            else
                items[i].DeActivate();
            items[i].RefreshItemCount();
        }
    }

    private void OnCompleteMarchingBlock()
    {
        if (boosters[0] || boosters[1] || boosters[2])
            board.SetBooster(boosters[0], boosters[1], boosters[2]);
        else
            board.SetPause(false);
    }

    /// <summary>
    /// An item button press (the param is its ITEM_MODE number): a second press, or a press with
    /// none of it in the wallet, leaves the item mode.
    /// </summary>
    private void OnClickItem(int mode)
    {
        RNItemInfo item = Items[mode - 1];
        if (!item.isActive || isEnd)
            return;
        BMSoundHelper.Play("button_click");
        bool select = board.ItemMode != item.itemMode && Wallet.GetItemCount(item.invenId) > 0;
        foreach (RNItemInfo other in Items)
            other.itemToggleButton.IsOn = false;
        item.itemToggleButton.IsOn = select;
        board.SetItemMode(select ? item.itemMode : RNBoardControl.ITEM_MODE.NONE);
    }

    /// <summary>
    /// An item was used: one fewer in the wallet. The board also sends this, with NONE, after a
    /// shuffle.
    /// </summary>
    private void OnCompleteItemUse(RNBoardControl.ITEM_MODE mode)
    {
        if (mode == RNBoardControl.ITEM_MODE.NONE)
            return;
        RNItemInfo item = Items[(int)mode - 1];
        Wallet.Gain(item.invenId, -1);
        Wallet.Save();
        item.RefreshItemCount();
        OnCancleItemUse(mode);
    }

    private void OnCancleItemUse(RNBoardControl.ITEM_MODE mode)
    {
        Items[(int)mode - 1].itemToggleButton.IsOn = false;
        board.SetItemMode(RNBoardControl.ITEM_MODE.NONE);
    }

    private void UpdateClearMissionUI()
    {
        clearMission.UpdateMissionUI();
    }

    /// <summary>
    /// After each move the board settles: the shining cubes change colour and the frozen stars
    /// spread.
    /// </summary>
    private void OnBecomeStable(bool state)
    {
        if (isEnd || board.UsedTouchCnt == movesSeen)
            return;
        movesSeen = board.UsedTouchCnt;
        board.RefreshShiningCube();
        board.RefreshFrozenStar();
    }

    private void OnComputeScore(int score, RNBlockControl bc)
    {
        scoreText.text = board.StageScore.ToString();
        scoreText.Commit();
        UpdateClearMissionUI();
    }

    /// <summary>
    /// The board raises this on every accepted tap without a null check; the scene shows nothing
    /// for it.
    /// </summary>
    private void OnTouchedBlock(int count)
    {
    }

    private void OnClearStage(bool isClear, RNBoardControl.FAIL_TYPE type)
    {
        if (isEnd)
            return;
        isEnd = true;
        // The board takes no taps while the bonus plays or the continue is offered.
        board.EnableInput = false;
        if (isClear)
        {
            Debug.Log("RN level " + levelData.stage + " clear");
            board.AnimationClearBonus();
        }
        else
        {
            Debug.Log("RN level " + levelData.stage + " failed: " + type);
            failType = type;
            board.SetPause(true);
            continuePanel.SetActive(true);
        }
    }

    /// <summary>
    /// Records the clear (best stars, the next level unlocked, the star total) and goes back to the
    /// level list.
    /// </summary>
    private void OnCompleteClearBonus(int stage, int score, int starCount)
    {
        Debug.Log("RN level " + stage + ": score " + score + ", stars " + starCount);
        LevelData[] levels = DataContainer<Root>.Data.levelData;
        levelData.record.starCount = Mathf.Max(levelData.record.starCount, starCount);
        levelData.record.isClear = true;
        levelData.record.straightFailCount = 0;
        levelData.SaveContext();
        int index = System.Array.IndexOf(levels, levelData);
        if (index + 1 < levels.Length)
        {
            levels[index + 1].record.locked = false;
            levels[index + 1].SaveContext();
        }
        GameData gameData = DataContainer<Root>.Data.gameData;
        gameData.record.rnTotalStarCount = 0;
        foreach (LevelData level in levels)
            gameData.record.rnTotalStarCount += level.record.starCount;
        gameData.SaveContext();
        board.QuitGame(true, starCount);
        Scene.ChangeTo("RNStageScene");
    }

    private void OnClickContinue()
    {
        if (!continuePanel.activeSelf)
            return;
        continuePanel.SetActive(false);
        isEnd = false;
        board.EnableInput = true;
        board.ContinueFromFail(failType);
    }

    /// <summary>
    /// Gives up after a fail: one more straight fail (more than 4 deal the easy colours).
    /// </summary>
    private void OnClickQuit()
    {
        if (!continuePanel.activeSelf)
            return;
        levelData.record.straightFailCount++;
        levelData.SaveContext();
        board.QuitGame(false);
        Scene.ChangeTo("RNStageScene");
    }
}
