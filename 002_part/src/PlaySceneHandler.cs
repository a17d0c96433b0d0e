using UnityEngine;

/// <summary>
/// The play scene of the classic board ("PlayScene"): puzzle stages and episodes.
/// </summary>
public class PlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    public enum PLAY_CONDITION { NEW, LOAD, CONTINUE, NEXT }

    public enum PLAY_MODE { EPISODE, PUZZLE }

    public BoardControl board;

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
    }

    public void OnLeaveScene()
    {
    }
}
