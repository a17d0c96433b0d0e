using UnityEngine;

/// <summary>
/// The intro menu ("IntroScene"), from which the stage lists and the episode map are entered and
/// to which they come back.
/// </summary>
public class IntroSceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
    }

    public void OnLeaveScene()
    {
    }

    private void OnClickPuzzle()
    {
        BMSoundHelper.Play("button_click");
        Scene.ChangeTo("StageScene", new object[] { PlaySceneHandler.PLAY_CONDITION.NEW, PlaySceneHandler.PLAY_MODE.PUZZLE });
    }

    private void OnClickRNStage()
    {
        BMSoundHelper.Play("button_click");
        Scene.ChangeTo("RNStageScene");
    }

    private void OnClickEpisode()
    {
        BMSoundHelper.Play("button_click");
        Scene.ChangeTo("GroupScene");
    }

    /// <summary>
    /// The sign-in, leaderboard and achievement popup of the platform the store implies.
    /// </summary>
    private void OnClickRank()
    {
        BMSoundHelper.Play("button_click");
        if (PriveLio.Store.UncleBill.storeType == PlatformContext.StoreType.AppStore)
            Scene.ShowPopup("AppleGameCenterPopup", null, null);
        else
            Scene.ShowPopup("GoogleGameServicePopup", null, null);
    }

    /// <summary>
    /// The device back key asks before the game quits.
    /// </summary>
    private void OnEscape()
    {
        Scene.ShowPopup("AlertPopup", new object[] { AlertPopupHandler.POPUP_TYPE.EXIT, "Quit the game?" }, result =>
        {
            if ((bool)((object[])result)[1])
                Application.Quit();
        });
    }
}
