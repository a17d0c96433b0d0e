/*
 * Runs the level-select scene. Entering it adjusts the scroll area for wide screens, starts the
 * intro music, and returns any previous stage items to the pool. It then rebuilds the grid through
 * MakeList and scrolls toward the first locked stage. Clicking a stage opens RNReadyPopup. Its
 * result either re-enables input or switches to RNPlayScene. The isChangeScene flag makes exit and
 * escape do nothing while the popup is open or the scene is changing.
 */
using UnityEngine;
using System.Collections.Generic;
using PriveLio;
using Data;

public class RNStageSceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    [SerializeField] private Camera cam = null;

	[SerializeField] private GameObject curtain = null;
	 
    public tk2dUIScrollableArea scrollArea;
    
	public Transform itemRoot;

    public Transform comingsoon;

    private List<RNStage> itemList = new List<RNStage>();

    public tk2dTextMesh clearInfoText;
	public tk2dTextMesh title;

    private int MAX_STAR_COUNT = 3;
	
	public GameObject contents;
	
    private float levelHeight;
	
	private float adventureScrollposY;
	private float puzzleScrollposY;

    private bool isChangeScene = false;

    private PlaySceneHandler.PLAY_MODE mode;

    public void DoDataExchange()
    {
    }

    //게임씬 전환시 호출
    public void OnEnterScene(object param)
    {
		Debug.Log(" 스테이지 OnEnterScene ");
		
		// For example, an aspect of 0.75 gives extra = 1.5, which moves the scroll area down by
		// 1.5 units.
		if (cam.aspect >= 0.67f) {
			float extra = 2f * cam.aspect;
			scrollArea.transform.SetLocalPositionY (-extra);
		}
		
		
		if ( !BMSoundHelper.IsPlaying( "intro_bgm" ) )
		{
			BMSoundHelper.PlayBGM( "intro_bgm", 0, true, true );
		}

		// Resetting the position here keeps the offset that SetScrollPosition adds from building
		// up over repeated entries.
		contents.transform.localPosition = new Vector3(0f,0f,3f);
		
        isChangeScene = false;

        // Because the list is emptied here, MakeList takes its creation branch on every entry to
        // the scene.
        ResetStage();

        MakeList();
		SetScrollPosition();

    }
	
    public void OnLeaveScene()
    {
        BMSoundHelper.StopBGM(0, true, 0.5f);
    }

    private void MakeList()
    {
        Vector3 itemPos = Vector3.zero;
        int length = 0;

        length = DataContainer<Root>.Data.levelData.Length;
        // Each level is worth 3 stars, so 30 levels shows "earned/90".
        clearInfoText.text = string.Format("{0}/{1}", DataContainer<Root>.Data.gameData.record.rnTotalStarCount, MAX_STAR_COUNT * length);
        clearInfoText.Commit();

		// SetData returns true for playable stages, and index 0 always returns true, so no flip
		// can happen at i = 0 and i-1 is never negative. At each later flip, the item just before
		// the flip gets the pulse. For example, with stages 1 to 5 unlocked and stage 6 locked, i
		// = 5 returns false and stage 5 pulses.
		bool prevLocked = true;
		bool curLocked;
        if (itemList.Count == 0)
        {
            for (int i = 0; i < length; ++i)
            {
                GameObject go = BMPool.GetItem("RNStage", null);
                go.transform.parent = itemRoot;

                if (levelHeight <= 0)
                {
                    // This is measured once, from the first item's "Bg" renderer.
                    levelHeight = go.transform.Find("Bg").GetComponent<Renderer>().bounds.size.y * 1.6f;
                }
                
                // The grid has four columns, at x = -4.5, -1.5, 1.5 and 4.5.
                itemPos.x = -(4.5f) + (i%4) * 3f;
                if (i == 0)
                {
                    itemPos.y = 4.5f;
                }
                else
                {
                    // itemList.Count equals i before the Add, so this is row i/4. For example, i =
                    // 5 gives row 1 and y = 1.0.
                    itemPos.y = 4.5f + (itemList.Count / 4) * -3.5f;
                }

                go.transform.localPosition = itemPos;

                RNStage item = go.GetComponent<RNStage>();
				curLocked = item.SetData(i);
				if(prevLocked != curLocked)
				{
					itemList[i-1].SetHighestStageEffect();
					prevLocked = curLocked;
				}
                itemList.Add(item);
            }
            itemPos.x = 0f;
            // The row count rounds up. For example, 10 items give 3 rows, which puts comingsoon at
            // y = 4.5 - 10.5 = -6.
            int row = itemList.Count / 4;
            if (itemList.Count % 4 != 0)
                row += 1;

            itemPos.y = 4.5f + row * -3.5f;

            comingsoon.localPosition = itemPos;

            CalculateContentLength(row);
        }
        else
        {
            for (int i = 0; i < length; ++i)
            {
                curLocked = itemList[i].SetData(i);
				if(prevLocked != curLocked)
				{
					itemList[i-1].SetHighestStageEffect();
					prevLocked = curLocked;
				}
            }
        }
    } // MakeList

	private void SetScrollPosition()
	{
		int i = 0;
		// This stops at the first locked level, or at Length if every level is unlocked.
		for(i = 0; i < DataContainer<Root>.Data.levelData.Length; ++i)
		{
			if(DataContainer<Root>.Data.levelData[i].record.locked)
				break;
		}
		
		Vector3 pos = contents.transform.localPosition;
		
		// For example, a first locked index of 20 shifts the content by 5 * 3.5 - 7 = 10.5, and 13
		// shifts it by 3.5. Indices up to 12 leave the position alone.
		if(i > 12)
		{
			pos.y += (i/4) * 3.5f - 7;	
		}
		contents.transform.localPosition = pos;
	}
	
    private void CalculateContentLength(int row)
    {
        // One extra row leaves room for the comingsoon marker, so 3 rows give a length of 14.
        scrollArea.ContentLength = (row + 1) * 3.5f;
    } // CalculateContentLength

	
	#region button 
    private void OnClickExit()
    {
        if(isChangeScene)
            return;

        BMSoundHelper.Play("button_click", false, 1f);
        Scene.ChangeTo("IntroScene", null);
    }

    #endregion

    public void ResetStage()
    {
        for (int i = 0; i < itemList.Count; ++i)
        {
            // Items go back to the pool rather than being destroyed.
            BMPool.Abandon(itemList[i].gameObject);
        }
        itemList.Clear();
    }

    public void OnClickStage(object param)
    {
        BMSoundHelper.Play( "button_click", false, 1f );
        // The flag is set before the popup opens, so exit and escape are ignored until
        // ClearComplete sees "Close" or the scene changes.
        isChangeScene = true;
        Scene.QueuePopup("RNReadyPopup", param, (result) => ClearComplete(result));
    } // OnClickStage

    private void ClearComplete(object result)
    {
        // The popup result must be an object array with the button name at index 0. For "Play",
        // indices 1 to 4 must also be present.
        object[] _result = (object[]) result;

        string button = (string)_result[ 0 ];
        if (button == "Close")
        {
            isChangeScene = false;
        }
        else if (button == "Play")
        {
            // The play scene receives NEW, then the popup's element 4, then elements 1 to 3 in
            // order.
            object playParam = new object[]
            {
                RNPlaySceneHandler.PLAY_CONDITION.NEW,
                _result[ 4 ],
                _result[ 1 ],
                _result[ 2 ],
                _result[ 3 ]
            };

            Scene.ChangeTo("RNPlayScene", playParam );
        }
        else
            return;
    } // ClearComplete

    private void OnEscape()
    {
		
        // Unlike OnClickExit, this plays the click sound before checking isChangeScene, so the
        // sound plays even when the escape is ignored.
        BMSoundHelper.Play("button_click", false, 1f);
        if(isChangeScene)
            return;

        Scene.ChangeTo("IntroScene", null);
    }
}
