using UnityEngine;

/// <summary>
/// The episode map ("GroupScene"): one Group per GroupData, stacked downwards. A tap on an open
/// episode starts it; a saved game is offered for resume when the map opens.
/// </summary>
public class GroupSceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    public Transform itemRoot;

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        Vector3 pos = Vector3.zero;
        foreach (var groupData in DataContainer<Data.Root>.Data.groupData)
        {
            Group group = BMPool.GetItem("Group", itemRoot).GetComponent<Group>();
            group.SetData(groupData);
            group.transform.localPosition = pos;
            pos.y -= group.GetHeight();
        }

        if (PlaySceneHandler.GetSavedEpisode() != null)
            Scene.ShowPopup("AlertPopup", new object[] { AlertPopupHandler.POPUP_TYPE.LOAD, "Continue the last game?" }, null);
    }

    public void OnLeaveScene()
    {
    }

    /// <summary>
    /// A locked episode (behind a stage of another episode, or behind a purchase) does not start.
    /// </summary>
    void OnClickEpisode(Data.EpisodePackage package)
    {
        if (!package.record.isOpen)
            return;

        package.record.isEntered = true;
        package.SaveContext();
        Scene.ChangeTo("PlayScene", new object[] { PlaySceneHandler.PLAY_CONDITION.NEW, PlaySceneHandler.PLAY_MODE.EPISODE, package });
    }

    void OnClickExit()
    {
        BMSoundHelper.Play("button_click");
        Scene.ChangeTo("IntroScene");
    }

    void OnEscape()
    {
        OnClickExit();
    }
}
