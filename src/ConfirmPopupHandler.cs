using UnityEngine;

/// <summary>
/// The second prompt after the player declines to resume ("ConfirmPopup", param object[]{ LOAD,
/// false, false } from AlertPopupHandler): confirming drops the saved game, "No" keeps it.
/// </summary>
public class ConfirmPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    public tk2dTextMesh contentText;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        contentText.text = "Start over? The saved game will be lost.";
        contentText.Commit();
    }

    public void OnLeavePopup()
    {
    }

    private void OnClickConfirm()
    {
        BMSoundHelper.Play("button_click");
        Data.EpisodePackage package = PlaySceneHandler.GetSavedEpisode();
        package.record.score = 0;
        package.record.stage = 0;
        package.record.bakedBlocks = null;
        package.SaveContext();
        Scene.ClosePopup("ConfirmPopup", new object[] { AlertPopupHandler.POPUP_TYPE.LOAD, true, false });
    }

    private void OnClickNo()
    {
        BMSoundHelper.Play("button_click");
        Scene.ClosePopup("ConfirmPopup", new object[] { AlertPopupHandler.POPUP_TYPE.LOAD, false, false });
    }

    private void OnEscape()
    {
        OnClickNo();
    }
}
