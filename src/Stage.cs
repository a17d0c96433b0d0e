/*
 * One tile in the stage grid. SetData numbers it from its zero-based index; in puzzle mode it also
 * reads that puzzle's record to pick the icon sprite, the text colour and whether the collider
 * accepts clicks. A click forwards a new-game condition, the mode and the one-based stage number
 * to StageSceneHandler.OnClickStage. Other modes only set the number.
 */
using UnityEngine;

public class Stage : BMRecycler
{
	public tk2dTextMesh stageText;
	public tk2dSprite[] stars;
	public tk2dSprite icon;

	public GameObject starRoot;

	public BoxCollider stageCollider;
	
	private PlaySceneHandler.PLAY_MODE mode;

	private int stage;

	private int MAX_STAR_COUNT = 3;


	public void SetData(int index, PlaySceneHandler.PLAY_MODE _mode)
	{
		PriveLio.Diagnostics.Debugger.Assert(true, "Stage.SetData : _mode is null");
		
		// Displayed and sent stage numbers are one-based: index 0 shows "1".
		stage = index + 1;
		stageText.text = stage.ToString();
		stageText.Commit();
		mode = _mode;

		bool isSpecial =false;

		if(mode == PlaySceneHandler.PLAY_MODE.PUZZLE)
		{
			starRoot.SetActive(false);

			Data.Puzzle puzzle = DataContainer<Data.Root>.Data.modeData.puzzle[index];

			isSpecial = puzzle.specialStage;

			// The first puzzle is always clickable; if its record is still locked, the lock is
			// cleared and saved.
			if(index == 0)
			{
				if(puzzle.record.locked)
				{
					puzzle.record.locked = false;
					puzzle.SaveContext();
				}				
				stageCollider.enabled = true;
			}
			else
			{
				if(puzzle.record.locked == false)
				{
					stageCollider.enabled = true;
				}
				else
				{
					stageCollider.enabled = false;
				}	
			}

			// The icon is enlarged to 1.1 in puzzle mode.
			icon.transform.localScale = Vector3.one * 1.1f;

			SetSprite(isSpecial, puzzle.record.locked);			
		}
	}

	/// <summary>
	/// Fills the first starCount slots with full stars and the rest up to three with the empty
	/// background; e.g. 2 gives full, full, empty.
	/// </summary>
	private void SetStar(int starCount)
	{
		for(int i=0; i<starCount; i++)
		{
			SetItemSprite(stars[i], "level_star");
		}

		for (int i = starCount; i < MAX_STAR_COUNT; i++)
		{
			SetItemSprite(stars[i], "level_star_bg");
		}
	}

	/// <summary>
	/// Locked tiles get the locked sprite and grey text (218/255) whether special or not. Unlocked
	/// special tiles get the hard sprite, and other unlocked tiles the normal one, both with white
	/// text.
	/// </summary>
	private void SetSprite(bool isSpecial, bool isLocked)
	{
		string spriteName = "level_normal";

		if(isSpecial)
		{
			if(isLocked)
			{
				spriteName = "level_locked";
				stageText.color = new Color(218f/ 255f, 218f/ 255f, 218f/ 255f);
			}
			else
			{
				spriteName = "level_hard";
				stageText.color = Color.white;
			}		
		}
		else
		{
			if(isLocked)
			{
				spriteName = "level_locked";
				stageText.color = new Color(218f / 255f, 218f / 255f, 218f / 255f);
			}
			else
			{
				spriteName = "level_normal";
				stageText.color = Color.white;
			}
			
		}		

		SetItemSprite(icon, spriteName);
	}

	private void OnClickStage()
	{
		object[] parameters = new object[] { PlaySceneHandler.PLAY_CONDITION.NEW, mode, stage };

		Scene.SendMessage<StageSceneHandler>("OnClickStage", parameters);		
	}

	
	private void SetItemSprite(tk2dSprite _sprite, string spriteName)
	{
		int spriteId = _sprite.GetSpriteIdByName(spriteName);
		_sprite.spriteId = spriteId;
	}
}
