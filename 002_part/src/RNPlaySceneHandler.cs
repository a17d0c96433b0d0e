using UnityEngine;

/// <summary>
/// The play scene of the RN board ("RNPlayScene").
/// </summary>
public class RNPlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    public enum PLAY_CONDITION { NEW }

    public RNBoardControl board;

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
