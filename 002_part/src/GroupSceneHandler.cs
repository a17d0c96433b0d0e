using UnityEngine;

/// <summary>
/// The episode map ("GroupScene"): one Group per GroupData.
/// </summary>
public class GroupSceneHandler : MonoBehaviour, IGameScene, IHandlerBase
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

    void OnClickEpisode(object package)
    {
    }
}
