/*
 * Lets the player sign in to or out of the platform's game services and open its leaderboards and
 * achievements. SetButtonSignOut shows one of the two buttons to match
 * SocialPlatformBase.Authenticated; it runs when the popup opens and after a sign-in or sign-out.
 * While the platform answers a sign-in, the scene is locked behind a loading screen. The
 * leaderboard and achievement buttons go through SignInThen, which signs in first when needed and
 * shows the screen only if that succeeds.
 */
using PriveLio.Context;
using UnityEngine;

/// <summary>
/// The sign-in, leaderboard and achievement popup of the Android build ("GoogleGameServicePopup").
/// </summary>
public class GoogleGameServicePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    private GameObject signIn;
    [SerializeField]
    private GameObject signOut;

    public void DoDataExchange()
    {
    }

    /// <summary>
    /// The buttons are set again from the current sign-in state on each open.
    /// </summary>
    public void OnEnterPopup(object param)
    {
        SetButtonSignOut();
    }

    public void OnLeavePopup()
    {
    }

    /// <summary>
    /// Shows the sign-out button while signed in and the sign-in button otherwise. Director sends it
    /// when the game comes back from the platform's sign-in screen.
    /// </summary>
    void SetButtonSignOut()
    {
        signIn.SetActive(!SocialPlatformBase.Authenticated);
        signOut.SetActive(SocialPlatformBase.Authenticated);
    }

    private void OnClickClose(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_click");
        Scene.ClosePopup("GoogleGameServicePopup");
    }

    private void OnClickSignIn(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_click");
        Scene.Lock(true, "Loading");
        SocialPlatformBase.Authenticate((success) =>
            {
                // The scene is unlocked only if it is still locked when the platform answers.
                if (Scene.IsLocked == true)
                    Scene.Unlock();
                // A failed sign-in is only logged, and the refresh below keeps the sign-in button
                // showing.
                if (success == false)
                    Debug.LogWarning("SocialInit Fail");
                SetButtonSignOut();
            });
    }

    private void OnClickSignOut(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_click");
        // The button refresh comes right after sign-out and reads the state it leaves.
        SocialPlatformBase.SignOut();
        SetButtonSignOut();
    }

    private void OnClickLeaderboard(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_click");
        // Signs in first when signed out; the leaderboards are synced before they are shown.
        SignInThen(() =>
            {
                PriveLio.SocialInfoReporter.SyncLeaderBoard();
                LeaderBoardReporter.SyncLeaderBoard();
                SocialPlatformBase.ShowLeaderboardUI();
            });
    }

    private void OnClickAchievement(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_click");
        SignInThen(() =>
            {
                PriveLio.SocialInfoReporter.SyncAchievements();
                AchievementReporter.SyncAchievement(true);
                SocialPlatformBase.ShowAchievementsUI();
            });
    }

    /// <summary>
    /// Runs show at once when already signed in; otherwise it runs show only after a sign-in that
    /// succeeds.
    /// </summary>
    private void SignInThen(System.Action show)
    {
        if (SocialPlatformBase.Authenticated == true)
        {
            show();
            return;
        }
        Scene.Lock(true, "Loading");
        // On failure, show never runs and the buttons are left as they were.
        SocialPlatformBase.Authenticate((success) =>
            {
                if (Scene.IsLocked == true)
                    Scene.Unlock();
                if (success == true)
                {
                    show();
                    SetButtonSignOut();
                }
                else
                    Debug.LogWarning("SocialInit Fail");
            });
    }

    private void OnEscape()
    {
        BMSoundHelper.Play("btn_back");
        Scene.ClosePopup("GoogleGameServicePopup");
    }
}
