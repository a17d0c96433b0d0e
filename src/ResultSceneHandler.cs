/*
 * Shows the end-of-game result screen and the rewards that come with it. OnEnterScene unpacks the
 * run's numbers and fills either the score layout or the stage layout, picked by the episode's
 * isScoreGame flag. It then clears the episode's saved record, reports new bests and fades the
 * panel in with one HOTween sequence. When that sequence completes, a new best score flies 50
 * coins into the counter and may open a rating prompt. The fly sequence's completion then counts
 * the displayed coin total up to the wallet value. OnLeaveScene kills both sequences and ends the
 * shine rotation loop.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using PriveLio;
using PriveLio.Diagnostics;
using BMCommon;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Data;

[RequireComponent(typeof(Scene))]
public class ResultSceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    public tk2dTextMesh coinText;
    public tk2dTextMesh stageText;
    public tk2dTextMesh scoreText;
    public tk2dTextMesh bestScoreText;
    public tk2dTextMesh episodeName;

    public tk2dTextMesh blockerTitle;
    public tk2dTextMesh blockerStage;
    public tk2dTextMesh blockerBestScore;
    public tk2dTextMesh blockerBestScoreMessage;
    public tk2dTextMesh blockerMessage;
    public tk2dSprite coin;
    public tk2dSprite background;
    public tk2dSprite episodeIcon;

    public GameObject exit;
    public GameObject replay;
    public GameObject share;
    public GameObject rank;
    public GameObject shine;

    public GameObject buttons;

    public GameObject result;
    public GameObject blockerResult;

	public RenderTextureCamera renderTextureCamera;

    Sequence resultseq;
    Sequence flyCoinSeq;

    /// <summary>
    /// Keeps CoLightAnimation's rotation loop running; OnLeaveScene clears it so that coroutine
    /// exits on its next frame.
    /// </summary>
    bool isAnimating = false;

    /// <summary>
    /// Wraps coinText and holds the coin number currently displayed; UpdateCoin moves its Value
    /// step by step toward currentCoin, which holds the wallet total.
    /// </summary>
    tk2dTextWrap<int> txCurrentCoin;

    private int score;

    private int currentCoin;
    private int currentBestScore;
    private int currentStage;
    private int currentBestStage;
    private EpisodePackage episodePackage;


    void Awake()
    {
        // Built in Awake so it exists before OnEnterScene assigns Value; currentCoin is still 0 at
        // this point.
        txCurrentCoin = new tk2dTextWrap<int>(coinText, currentCoin);
    }

    void Start()
    {
    }

    public void DoDataExchange()
    {

    }

    public void OnEnterScene(object param)
    {
        // The parameter must be an object array in this fixed order: score, stage, best score,
        // best stage, episode package; a shorter array or other element types throw on these
        // casts.
        object[] parameters = (object[])param;
        score = (int)parameters[0];
        currentStage = (int)parameters[1];
        currentBestScore = (int)parameters[2];
        currentBestStage = (int)parameters[3];
        episodePackage = (EpisodePackage)parameters[4];		

		int coinCount = PriveLio.Wallet.GetItemCount("coin");

		coinText.scale = AccessOption.GetCoinTextScale(coinCount,10);

        currentCoin = coinCount;
        // Target and displayed value start equal, so UpdateCoin has nothing to count until
        // OnCompleteFlyCoin reads a changed wallet total.
        txCurrentCoin.Value = coinCount;


        if (episodePackage.isScoreGame)
        {
            SetBasicUI();
        }
        else
        {
            SetBlockerUI();
        }


        // Zeroes the episode record's score and stage, drops its baked blocks and saves, every
        // time a result is shown.
        DeleteSavedGame();

        // Stage is reported only when it beats the previous best; ReportStage repeats the same
        // comparison.
        if (currentStage > currentBestStage)
        {
            ReportStage(currentStage);
        }

        SetEpisodeUI();
        SetButtonPosition();
        // Runs last so the tweens start from labels and buttons already filled by the steps above.
        AnimationResultScene();
    }

    public void OnLeaveScene()
    {
        // Killing the sequences stops their tweens from driving this scene's objects after it is
        // left.
        isAnimating = false;

        if (resultseq != null)
        {
            HOTween.Kill(resultseq);
        }

        if (flyCoinSeq != null)
        {
            HOTween.Kill(flyCoinSeq);
        }
    }

    /// <summary>
    /// Stage-based layout. Example: stage 7 with best 5 shows "New Best Stage" and the best-score
    /// message and hides the best-stage line; stage 3 with best 5 shows "Current Stage" and "The
    /// best stage 5". An equal stage counts as not new.
    /// </summary>
    private void SetBlockerUI()
    {
        result.SetActive(false);
        blockerResult.SetActive(true);

        if (currentStage > currentBestStage)
        {
            blockerTitle.text = "New Best Stage";
            blockerBestScoreMessage.gameObject.SetActive(true);
            blockerMessage.gameObject.SetActive(false);
            blockerBestScore.gameObject.SetActive(false);
        }
        else
        {
            blockerTitle.text = "Current Stage";
            blockerBestScore.text = string.Format("The best stage {0}", currentBestStage);
            blockerBestScore.Commit();

            blockerMessage.gameObject.SetActive(true);
            blockerBestScoreMessage.gameObject.SetActive(false);
            blockerBestScore.gameObject.SetActive(true);
        }

        blockerStage.text = currentStage.ToString();
        blockerStage.Commit();

        blockerTitle.Commit();
    }

    /// <summary>
    /// Score-based layout. A new best adds 50 coins and saves the wallet right away; the
    /// FlyCoin(50) in AnimationResultScene only animates and adds nothing again.
    /// </summary>
    private void SetBasicUI()
    {
        result.SetActive(true);
        blockerResult.SetActive(false);

        SetScoreText(score);
        SetStageText(currentStage);
        // Takes the run score, not the best; SetBestScoreText decides which of the two to display.
        SetBestScoreText(score);

        if (score > currentBestScore)
        {
            Wallet.Gain("coin", 50);
            Wallet.Save();
            ReportScore(score);
        }
    }

    private void SetScoreText(int _score)
    {
        // N0 adds group separators with no decimals, e.g. 12345 becomes "12,345" under a culture
        // that groups with commas.
        scoreText.text = string.Format("{0:N0}", _score);
        scoreText.Commit();
    }

    private void SetStageText(int _stageNum)
    {
        stageText.text = string.Format("Stage {0}", _stageNum);
        stageText.Commit();
    }

    /// <summary>
    /// Example: score 1200 with best 900 shows "New Best 1,200"; score 800 with best 900 shows
    /// "Best 900". An equal score keeps the old best text.
    /// </summary>
    private void SetBestScoreText(int _score)
    {
        string message = "Best";
        if (_score > currentBestScore)
        {
            message = "New Best";
            bestScoreText.text = string.Format("{0} {1:N0}", message, _score);
        }
        else
        {
            bestScoreText.text = string.Format("{0} {1:N0}", message, currentBestScore);
        }
        bestScoreText.Commit();
    }


    /// <summary>
    /// Leaderboard slot 0 takes scores and slot 1 (ReportStage) takes stages; no completion
    /// callback is passed.
    /// </summary>
    private void ReportScore(int _score)
    {
        if (_score > currentBestScore)
        {
            string leaderboardID = PriveLio.Context.SocialPlatformBase.leaderboards[0].id;
            SocialInfoReporter.ReportScore(_score, leaderboardID, null);
        }
    }

    private void ReportStage(int _stage)
    {
        if (_stage > currentBestStage)
        {
            string leaderboardID = PriveLio.Context.SocialPlatformBase.leaderboards[1].id;
            SocialInfoReporter.ReportScore(_stage, leaderboardID, null);
        }
    }

    void OnClickExit()
    {
		BMSoundHelper.Play("play_click");
		Scene.ChangeTo("GroupScene");
    }

    void OnClickReplay()
    {
		BMSoundHelper.Play("play_click");
		// Replay starts a new game with the same episode package.
		object[] parameters = new object[] { PlaySceneHandler.PLAY_CONDITION.NEW, PlaySceneHandler.PLAY_MODE.EPISODE, episodePackage };
		Scene.ChangeTo("PlayScene", parameters);
    }

    void OnClickShare()
    {
		BMSoundHelper.Play("button_click");

		// The render-texture camera is switched on only to build the screenshot and switched off
		// once a texture exists.
		renderTextureCamera.gameObject.SetActive(true);

		Texture2D originTexture = null;

		originTexture = renderTextureCamera.BuildTexture2D();

		if(null == originTexture)
		{
			Debug.Log("Fail to Build Texture2D");
			return;
		}

		renderTextureCamera.gameObject.SetActive(false);

		BMTool.ConvertToNonTransparent(originTexture);
        string url = "http://onelink.to/popstarice";       
        // The share link is swapped for one store type.
        if (PriveLio.Store.UncleBill.storeType == PlatformContext.StoreType.AmazonStore)
        {
            url = "amzn://apps/android?p=com.privelio.az.popstarice";
        }

        string text = string.Empty;
        // The share text is chosen by isClearBlockerGame, a different flag from the isScoreGame
        // check that chose the layout.
        if (episodePackage.isClearBlockerGame)
        {
            text = string.Format("I reach stage {0:N0} in {1}. Can you do better? #LollipopCrush {2}", currentStage, episodePackage.display, url);
        }
        else
        {
            text = string.Format("I got {0:N0} in {1}. Can you do better? #LollipopCrush {2}", score, episodePackage.display, url);
        }
		
		string subject = "Lollipop Crush";
        NativeInterface.ShowShare(subject, text, originTexture);
        // Called on each share tap; DailyShareReward itself decides whether coins are given.
        DailyShareReward();
    }

    void OnClickRank()
    {
		BMSoundHelper.Play("button_click");

        // A signed-in user goes straight to sync and the leaderboard. Otherwise the scene is
        // locked behind a loading overlay and unlocked in the callback whether sign-in succeeded
        // or not.
        if (Social.localUser.authenticated)
        {
            SocialInfoReporter.SyncLeaderBoard();
            LeaderBoardReporter.SyncLeaderBoard();
            PriveLio.Context.SocialPlatformBase.ShowLeaderboardUI();
        }
        else
        {
			Scene.Lock(true, "Loading");

			PriveLio.Context.SocialPlatformBase.Authenticate((success)=>{
				Scene.Unlock();

				if (success)
                {
                    SocialInfoReporter.SyncLeaderBoard();

                    LeaderBoardReporter.SyncLeaderBoard();
                    PriveLio.Context.SocialPlatformBase.ShowLeaderboardUI();
                    PriveLio.Context.SocialPlatformBase.Authenticate(null);
                }
                else
                {
                    Debug.LogWarning("SocialInit Fail");

                }				
			});
        }
    }

    /// <summary>
    /// Turns the shine at -20 degrees per second about Z, scaled by deltaTime; at 60 fps each frame
    /// turns about 0.33 degrees.
    /// </summary>
    private IEnumerator CoLightAnimation()
    {
        isAnimating = true;
        while (isAnimating)
        {
            Vector3 rotationSpeed = new Vector3(0, 0, -20);
            shine.transform.Rotate(rotationSpeed * Time.deltaTime);
            yield return null;
        }
    }

    private void AnimationResultScene()
    {
        // Start state for the fade: shine at 10% scale, coin and labels fully transparent. The
        // background is not reset here, only tweened to opaque.
        shine.transform.localScale = Vector3.one * 0.1f;
        Color off = new Color(1, 1, 1, 0);

        coin.color = off;
        coinText.color = off;
        stageText.color = off;
        bestScoreText.color = off;

        // OnComplete fires once every inserted tween has finished: after 2 seconds, or later when
        // the best-score blink is added at 2 seconds.
        resultseq = new Sequence(new SequenceParms().Id("AnimationResultScene").OnComplete(delegate
        {
            StartCoroutine(CoLightAnimation());
            if (score > currentBestScore)
            {
				BMSoundHelper.Play("bestscore");
				BMSoundHelper.Play("applauseonly");
                FlyCoin(50);
				// RATE is -1 when unset. A decline adds one and an accept stores 2, and the prompt
				// opens only while RATE is below 1. So a player who declines sees it on two
				// new-best results (-1 to 0, then 0 to 1) and never again.
				int rateCnt = PlayerPrefs.GetInt("RATE", -1);
				if(rateCnt < 1)
                {
					Scene.ShowPopup("AlertPopup", new object[] { AlertPopupHandler.POPUP_TYPE.RATE, "Having Fun?" },  (popupResult)=>{
						object[] param = (object[])popupResult;
						// The popup result array carries the OK flag at index 1.
						bool isOk = (bool)param[1];

						if(isOk)
						{
							PlayerPrefs.SetInt("RATE", 2);
						}
						else
						{
							PlayerPrefs.SetInt("RATE", rateCnt +1);							
						}

						PlayerPrefs.Save();
					});
                }
                
            }
            else
            {
				BMSoundHelper.Play("gameover");
            }
        }
        ));

        // All fades are inserted at time 0 with a 2-second duration, so they run together.
        resultseq.Insert(0, HOTween.To(shine.transform, 2, new TweenParms().Prop("localScale", Vector3.one)));
        resultseq.Insert(0, HOTween.To(background, 2, new TweenParms().Prop("color", new Color(1, 1, 1, 1)) ));
        resultseq.Insert(0, HOTween.To(coin, 2, new TweenParms().Prop("color", new Color(1, 1, 1, 1))));
        resultseq.Insert(0, HOTween.To(coinText, 2, new TweenParms().Prop("color", new Color(1, 1, 1, 1))));
        resultseq.Insert(0, HOTween.To(stageText, 2, new TweenParms().Prop("color", new Color(1, 1, 1, 1))));
        resultseq.Insert(0, HOTween.To(bestScoreText, 2, new TweenParms().Prop("color", new Color(1, 1, 1, 1))));

        if (score > currentBestScore)
        {
            // Blinking starts at 2 seconds, after the fade-in, and only for a new best score.
            resultseq.Insert(2, bestScoreText.gameObject.Blink2(4));
        }

        resultseq.Play();
    }

    /// <summary>
    /// Spawns a pooled PopCoin at the score text and bounces it up 1 unit and back over 1 second
    /// while it grows to 1.5. At 1 second the icon flies to the counter in 0.3 s and both labels
    /// fade over 0.5 s. A separate 1.5-second timer returns the object to the pool, while the
    /// sequence's completion passes the reward to OnCompleteFlyCoin.
    /// </summary>
    private void FlyCoin(int reward)
    {
		BMSoundHelper.Play("coin1");

        GameObject objCoin = BMPool.GetItem("PopCoin", null);
        objCoin.transform.position = scoreText.transform.position;
        PopCoin popCoin = objCoin.GetComponent<PopCoin>();
        popCoin.SetText(reward);
        tk2dTextMesh objText = objCoin.transform.Find("Text").gameObject.GetComponent<tk2dTextMesh>();
        tk2dTextMesh objSign = objCoin.transform.Find("Sign").gameObject.GetComponent<tk2dTextMesh>();
        tk2dSprite objCoinIcon = objCoin.transform.Find("Coin").gameObject.GetComponent<tk2dSprite>();

        Vector3 endPos = coin.transform.position;
        Vector3 objPos = objCoin.transform.position;

        flyCoinSeq = new Sequence(new SequenceParms().OnComplete(OnCompleteFlyCoin, reward));
        flyCoinSeq.Append(HOTween.To(objCoin.gameObject.transform, 1, new TweenParms().Prop("localScale", new Vector3(1.5f, 1.5f, 1.5f))));
        flyCoinSeq.Insert(0, HOTween.To(objCoin.gameObject.transform, 0.5f, new TweenParms().Prop("position", new Vector3(objPos.x, objPos.y + 1f, -5))));
        flyCoinSeq.Insert(0.5f, HOTween.To(objCoin.gameObject.transform, 0.5f, new TweenParms().Prop("position", new Vector3(objPos.x, objPos.y, -5))));

        flyCoinSeq.Insert(1, HOTween.To(objCoinIcon.gameObject.transform, 0.3f, new TweenParms().Prop("position", endPos)));
        flyCoinSeq.Insert(1, HOTween.To(objCoinIcon.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one)));
        flyCoinSeq.Insert(1, HOTween.To(objSign, 0.5f, new TweenParms().Prop("color", new Color(1, 1, 1, 0))));
        flyCoinSeq.Insert(1, HOTween.To(objText, 0.5f, new TweenParms().Prop("color", new Color(1, 1, 1, 0))));

        flyCoinSeq.Play();
        TaskManager.DoSecondsAfter(() => BMPool.Abandon(objCoin), 1.5f);
    }

    private void OnCompleteFlyCoin(TweenEvent param)
    {
        Debugger.Assert(param != null, "ResultSceneHandler.OnCompleteFlyCoin : param is null");
		BMSoundHelper.Play("coin2");

        // Re-reads the wallet instead of adding the reward, so the counter target equals the saved
        // total even when several rewards overlap.
        int coinCount = PriveLio.Wallet.GetItemCount("coin");
        coinText.scale = AccessOption.GetCoinTextScale(coinCount,10);
        currentCoin = coinCount;

        // The coin blink and the count-up run at the same time.
        StartCoroutine("CoCoinBlink");
        StartCoroutine("UpdateCoin");
    }

    /// <summary>
    /// Four off/on cycles of 0.2 s each: the coin icon flickers for 1.6 seconds.
    /// </summary>
    private IEnumerator CoCoinBlink()
    {
        for (int i = 0; i < 4; i++)
        {
            coin.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.2f);
            coin.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Each frame moves the displayed value by 10% of the remaining gap, cast to int, and by at
    /// least 1. Example: 100 toward 150 steps by 5, then 4 (4.5 truncated), and so on. Once the gap
    /// is under 10 it steps by 1, so the loop always reaches the target.
    /// </summary>
    IEnumerator UpdateCoin()
    {       
        while (txCurrentCoin.Value != currentCoin)
        {
            float diff = (currentCoin - txCurrentCoin.Value) * 0.1f;

            if(Mathf.Abs(diff) < 1)
            {
				diff = Mathf.Sign(diff);
            }

            txCurrentCoin.Value += (int)diff;

            yield return null;
        }

    }

    private void OnEscape()
    {
		Scene.ChangeTo("IntroScene");
    }

    /// <summary>
    /// The first share ever, with no stored key, pays 100 coins. After that the stored time is
    /// parsed, and an unparseable value counts as exactly one day passed. Only whole elapsed days
    /// count, so a share at 10:00 followed by one at 09:59 the next day gives 0 days and no reward.
    /// </summary>
    private void DailyShareReward()
    {
        string rewardDateStr = PlayerPrefs.GetString("dailyShareRewardDate", "none");
        DateTime now = DateTime.Now;

        if (rewardDateStr == "none")
        {
            Wallet.Gain("coin", 100);
            Wallet.Save();
            FlyCoin(100);
            // The timestamp stored here is what DateTime.TryParse reads back on the next share.
            PlayerPrefs.SetString("dailyShareRewardDate", now.ToString("yyyy/MM/dd HH:mm:ss"));
        }
        else
        {            
            DateTime before;
            before = new DateTime();

            TimeSpan diffInDay;

            if(DateTime.TryParse(rewardDateStr, out before))
            {
                diffInDay = now - before;                
            }
            else
            {
                diffInDay = now - now.AddDays(-1);
            }

            if (diffInDay.Days >= 1)
            {
                Wallet.Gain("coin", 100);
                Wallet.Save();
                FlyCoin(100);
                PlayerPrefs.SetString("dailyShareRewardDate", now.ToString("yyyy/MM/dd HH:mm:ss"));
            }

        }
    }

    private void DeleteSavedGame()
    {
        Data.EpisodePackage.Record record = episodePackage.record;
        record.score = 0;
        record.stage = 0;
        record.bakedBlocks = null;
        episodePackage.SaveContext();
    }


    private void SetEpisodeUI()
    {
        episodeName.text = episodePackage.display;
        episodeName.Commit();

        // The sprite name is "icon_ep_" plus the episode's name field, not its display text.
        episodeIcon.spriteName = "icon_ep_" + episodePackage.name;
    }

    private void SetButtonPosition()
    {
        AccessOption.SetButtonPosition(buttons, cam);
    }
}
