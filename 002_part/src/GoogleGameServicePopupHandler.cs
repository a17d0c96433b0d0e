using UnityEngine;

/// <summary>
/// The sign-in, leaderboard and achievement popup of the Android build ("GoogleGameServicePopup").
/// </summary>
public class GoogleGameServicePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
    }

    public void OnLeavePopup()
    {
    }

    void SetButtonSignOut()
    {
    }
}
