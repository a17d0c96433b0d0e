/*
 * Handles close, leaderboard and achievement actions for a social-platform popup, and each action
 * plays a sound first. When the platform is already authenticated, the leaderboard and achievement
 * actions sync local data through two reporters and open the platform's UI directly. Otherwise the
 * scene is locked while authentication runs, and the same sync-and-show sequence follows a
 * successful callback. Closing by button or by the device back key closes the popup named
 * "AppleGameCenterPopup".
 */
using PriveLio.Diagnostics;
using UnityEngine;

public class AppleGameCenterPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;

    #region IHandlerBase implements


    public void DoDataExchange()
    {
    }

    #endregion

    #region IPopupWnd implements

    public void OnEnterPopup(object param)
    {
    }

    public void OnLeavePopup()
    {
    }

    #endregion

    /// <summary>
    /// The item is checked only by the assertion; closing does not use it.
    /// </summary>
    private void OnClickClose(tk2dUIItem item)
    {
        Debugger.Assert(item != null, "AppleGameCenterPopupHandler.OnclickClose : item is null");
        BMSoundHelper.Play("button_click");

        Scene.ClosePopup("AppleGameCenterPopup");
    }

    private void OnClickLeaderboard(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_click");
        // Syncs both reporters before the platform UI opens, in the same order as the
        // post-authentication branch.
        if (PriveLio.Context.SocialPlatformBase.Authenticated == true)
        {
            PriveLio.SocialInfoReporter.SyncLeaderBoard();
            LeaderBoardReporter.SyncLeaderBoard();
            PriveLio.Context.SocialPlatformBase.ShowLeaderboardUI();
        }
        else
        {
            // The lock holds until the callback, which releases it only if it is still held. A
            // failed login only logs a warning and shows nothing.
            Scene.Lock(true, "Loading");
            PriveLio.Context.SocialPlatformBase.Authenticate((success) =>
                {
                    if (Scene.IsLocked == true)
                        Scene.Unlock();
                    if (success == true)
                    {
                        PriveLio.SocialInfoReporter.SyncLeaderBoard();
                        LeaderBoardReporter.SyncLeaderBoard();
                        PriveLio.Context.SocialPlatformBase.ShowLeaderboardUI();
                        PriveLio.Context.SocialPlatformBase.Authenticate(null);
                    }
                    else
                        Debug.LogWarning("SocialInit Fail");
                });
        }
    }

    private void OnClickAchievement(tk2dUIItem item)
    {
        Debugger.Assert(item != null, "AppleGameCenterPopupHandler.OnClickAchievement: item is null");
        BMSoundHelper.Play("button_click");
        // Same flow as the leaderboard, but it passes true to the achievement sync.
        if (PriveLio.Context.SocialPlatformBase.Authenticated == true)
        {
            PriveLio.SocialInfoReporter.SyncAchievements();
            AchievementReporter.SyncAchievement(true);
            PriveLio.Context.SocialPlatformBase.ShowAchievementsUI();
        }
        else
        {
            Scene.Lock(true, "Loading");
            PriveLio.Context.SocialPlatformBase.Authenticate((success) =>
                {
                    if (Scene.IsLocked == true)
                        Scene.Unlock();

                    if (success == true)
                    {
                        PriveLio.SocialInfoReporter.SyncAchievements();
                        AchievementReporter.SyncAchievement(true);
                        PriveLio.Context.SocialPlatformBase.ShowAchievementsUI();
                        PriveLio.Context.SocialPlatformBase.Authenticate(null);
                    }
                    else
                        Debug.LogWarning("SocialInit Fail");
                });
        }
    }

    #region DeviceKey input handle
    private void OnEscape()
    {
		// Uses the back sound rather than the click sound of the close button.
		BMSoundHelper.Play("btn_back");
        Scene.ClosePopup("AppleGameCenterPopup");
    }
    #endregion
}
