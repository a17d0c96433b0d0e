using UnityEngine;
using PriveLio;
using Data;

/// <summary>
/// The popup before an RN level ("RNReadyPopup"): shows the level it is given (a LevelData) and
/// lets the player pick the boosters the wallet holds. It closes with object[]{ "Play" or "Close",
/// bool shooting star, bool bigbang, bool ufo, LevelData }.
/// </summary>
public class RNReadyPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    /// <summary>The wallet items of the three boosters, in the order of the result.</summary>
    public static readonly string[] BoosterIds = { "boostershootingstar", "boosterbigbang", "boosterufo" };

    public tk2dTextMesh stageText;
    public tk2dTextMesh goalText;
    public tk2dUIToggleButton[] boosters;

    private LevelData levelData;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        levelData = (LevelData)param;
        stageText.text = string.Format("Level {0}", levelData.stage);
        stageText.Commit();
        string goals = string.Format("{0} moves", levelData.limitCondition.touchLimit);
        foreach (RNGoal goal in levelData.goal)
            goals += string.Format(", {0} {1}", goal.targetValue, RNClearMission.GetIconSprite(goal)[0]);
        goalText.text = goals;
        goalText.Commit();
        for (int i = 0; i < BoosterIds.Length; i++)
            boosters[i].IsOn = false;
    }

    public void OnLeavePopup()
    {
    }

    /// <summary>
    /// A booster button (the param is its index): it toggles only while the wallet holds one.
    /// </summary>
    private void OnClickBooster(int index)
    {
        BMSoundHelper.Play("button_click");
        boosters[index].IsOn = !boosters[index].IsOn && Wallet.GetItemCount(BoosterIds[index]) > 0;
    }

    private void OnClickPlay()
    {
        Close("Play");
    }

    private void OnClickClose()
    {
        Close("Close");
    }

    private void OnEscape()
    {
        Close("Close");
    }

    private void Close(string button)
    {
        BMSoundHelper.Play("button_click");
        Scene.ClosePopup("RNReadyPopup", new object[] { button, boosters[0].IsOn, boosters[1].IsOn, boosters[2].IsOn, levelData });
    }
}
