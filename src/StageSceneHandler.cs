/*
 * Builds the stage selection screen. OnEnterScene reads the play mode from index 1 of the
 * parameter array and closes a leftover ClearPopup. It shifts the scroll area on wider screens,
 * starts the intro music if it is not already playing, returns the old tiles to the pool and
 * rebuilds them with MakeList. Only puzzle mode gives the list a count; any other mode builds no
 * tiles. Tiles report clicks back through OnClickStage, which sets isChangeScene so exit and
 * escape are ignored while the switch is pending. The puzzle scroll position is saved on leave and
 * restored after the rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using PriveLio;
using System;

[RequireComponent(typeof(Scene))]
public class StageSceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    [SerializeField]
    Camera cam;

    [SerializeField]
    GameObject curtain;


    public GameObject rank;

    private List<Stage> itemList = new List<Stage>();

    public GameObject exit;
    public tk2dUIScrollableArea scrollArea;

    public Transform itemRoot;

    public Transform coinRoot;

    public Transform comingsoon;

    public tk2dSprite clearInfoIcon;
    public tk2dTextMesh clearInfoText;

    public tk2dTextMesh title;

    /// <summary>
    /// Measured once from the first tile's icon bounds, then kept across scene entries.
    /// </summary>
    private float levelHeight;

    private float adventureScrollposY;

    private float puzzleScrollposY;

    private bool isChangeScene = false;

    private PlaySceneHandler.PLAY_MODE mode;

    private int MAX_STAR_COUNT = 3;

    public void DoDataExchange()
    {

    }

    public void OnEnterScene(object param)
    {
        object[] parameters = (object[])param;

		if(Scene.IsPopupOpen() && Scene.CurrentPopup().Equals("ClearPopup"))
		{
			Scene.ClosePopup("ClearPopup");
		}
        
        mode = (PlaySceneHandler.PLAY_MODE)parameters[1];

        // Only for aspect 0.67 or wider; e.g. aspect 0.75 moves the scroll area down by 1.5.
        if (cam.aspect >= 0.67)
        {
            float off = 2f * cam.aspect;
            scrollArea.transform.SetLocalPositionY(-off);
        }

        if (!BMSoundHelper.IsPlaying("intro_bgm"))
        {
            BMSoundHelper.PlayBGM("intro_bgm", 0);
        }

        isChangeScene = false;

        // ResetStage empties itemList first, so MakeList takes its branch that creates and lays
        // out fresh tiles.
        ResetStage();
        MakeList();
    }

    public void OnLeaveScene()
    {
        if (mode == PlaySceneHandler.PLAY_MODE.PUZZLE)
        {
            puzzleScrollposY = scrollArea.Value;
        }

        BMSoundHelper.StopBGM();
    }

    private void MakeList()
    {
        Vector3 pos = Vector3.zero;

        int count = 0;
        if (mode == PlaySceneHandler.PLAY_MODE.PUZZLE)
        {
            title.text = "Puzzle Stage";
            title.Commit();

            count = DataContainer<Data.Root>.Data.modeData.puzzle.Length;
            clearInfoIcon.gameObject.SetActive(false);
            clearInfoText.text = string.Format("{0}/{1}", DataContainer<Data.Root>.Data.gameData.record.totalPuzzleClearCount, count);
        }

        clearInfoText.Commit();

        if (itemList.Count == 0)
        {
            for (int i = 0; i < count; ++i)
            {
                GameObject item = BMPool.GetItem("Stage");
                item.transform.parent = itemRoot;

                if (levelHeight <= 0)
                {
                    levelHeight = item.transform.Find("Icon").GetComponent<Renderer>().bounds.size.y;
                }

                // Four columns at x -4.5, -1.5, 1.5 and 4.5.
                pos.x = -4.5f + (i % 4) * 3f;

                if (i == 0)
                {
                    pos.y = 5;
                }
                else
                {
                    // itemList.Count is read before this tile is added, so it equals i and the row
                    // is i/4; e.g. i = 5 gives row 1 at y = 1.5.
                    pos.y = 5 + (itemList.Count / 4) * -3.5f;
                }

                item.transform.localPosition = pos;

                Stage itemHandler = item.GetComponent<Stage>();
                itemHandler.SetData(i, mode);

                itemList.Add(itemHandler);
            }

            pos.x = 0;
            // Rows are rounded up: 10 tiles give 3 rows, and the coming-soon marker goes below
            // them at y = 5 - 10.5 = -5.5.
            int rowCount = itemList.Count / 4;

            if (itemList.Count % 4 != 0)
            {
                rowCount++;
            }

            pos.y = 5 + rowCount * -3.5f;
            comingsoon.localPosition = pos;

            CalculateContentLength(rowCount);
        }
        else
        {
            for (int i = 0; i < count; ++i)
            {
                itemList[i].SetData(i, mode);
            }
        }

        if (mode == PlaySceneHandler.PLAY_MODE.PUZZLE)
        {
            scrollArea.Value = puzzleScrollposY;
        }
    }

    private void CalculateContentLength(int row)
    {
        // Tile heights plus 3 units of gap between rows; e.g. 3 rows of height h give 3h + 6.
        float contentHeight = (row * levelHeight) + (row - 1) * 3;
        // Scroll length is the content beyond the visible area, plus a margin of 3 times the
        // aspect.
        scrollArea.ContentLength = contentHeight - scrollArea.VisibleAreaLength + 3 * cam.aspect;
    }

    void OnClickExit()
    {
        if(isChangeScene)
        {
            return;
        }

        BMSoundHelper.Play("button_click");
        Scene.ChangeTo("IntroScene");
    }


    void OnClickRank()
    {
        BMSoundHelper.Play("button_click");
        if (UnityEngine.Social.localUser.authenticated)
        {
            SocialInfoReporter.SyncLeaderBoard();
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
    /// Returns every tile to the pool and clears the list so MakeList rebuilds from scratch.
    /// </summary>
    public void ResetStage()
    {
        for (int i = 0; i < itemList.Count; ++i)
            BMPool.Abandon(itemList[i].gameObject);
        itemList.Clear();
    }

    /// <summary>
    /// Reached through Scene.SendMessage from Stage.OnClickStage; the flag blocks OnClickExit and
    /// OnEscape during the switch.
    /// </summary>
    public void OnClickStage(object param)
    {        
        isChangeScene = true;
        Scene.ChangeTo("PlayScene", param);
    }

    void OnEscape()
    {
		if(isChangeScene)
        {
            return;
        }

        Scene.ChangeTo("IntroScene");
    }
}
