using UnityEngine;

/// <summary>
/// The puzzle stage's clear ("ClearPopup"), param object[]{ int stage, int score }. Its button goes
/// back to the stage list, which closes it (StageSceneHandler.OnEnterScene).
/// </summary>
public class ClearPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    public tk2dTextMesh stageText;
    public tk2dTextMesh scoreText;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        object[] parameters = (object[])param;
        stageText.text = string.Format("Stage {0} Clear", parameters[0]);
        stageText.Commit();
        scoreText.text = string.Format("{0:N0}", parameters[1]);
        scoreText.Commit();
    }

    public void OnLeavePopup()
    {
    }

    private void OnClickOk()
    {
        BMSoundHelper.Play("button_click");
        Scene.ChangeTo("StageScene", new object[] { PlaySceneHandler.PLAY_CONDITION.NEW, PlaySceneHandler.PLAY_MODE.PUZZLE });
    }

    private void OnEscape()
    {
        OnClickOk();
    }
}
