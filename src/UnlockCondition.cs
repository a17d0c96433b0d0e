/*
 * Shows an episode's unlock requirement (the prerequisite episode's icon and the stage to clear)
 * or hides it.
 */
using UnityEngine;
using Data;

public class UnlockCondition : BMRecycler 
{	
	public tk2dSprite unlockIcon;
	public tk2dTextMesh unlockText;

	public void Enable(EpisodePackage package)
	{
		EpisodePackage target = EpisodeHelper.GetEpisodePackageByNum(package.episodeNumForUnlock);

		gameObject.SetActive(true);
		// The sprite name is built from the prerequisite episode's name.
		unlockIcon.spriteName = "icon_ep_"+target.name;
		unlockText.text = "Stage "+package.clearStageForUnlock.ToString();
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}
}
