/*
 * Fills a pooled episode tile from an episode package or, through SetEmpty, turns it into a
 * "coming soon" placeholder. SetData opens the package from its lock flag or an owned purchase
 * item, saves isOpen in the package record and fires the caller's callback, then styles the tile
 * from that record. A click forwards the package to the group scene handler.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class Episode : BMRecycler {
	public tk2dTextMesh episodeName;
	public tk2dTextMesh bestStage;
	public tk2dSprite episodeBg;
	public tk2dSprite episodeImage;
	public GameObject lockBestInfo;
	public GameObject unLockBestInfo;
	public GameObject open;
	public GameObject episode;

	public UnlockCondition unlockCondition;
	public GameObject playButton;
	public BoxCollider buttonCollider;
	public GameObject comingSoonText;

	Data.EpisodePackage package;
	/// <summary>
	/// Height of one tile, which Group adds when it starts a second row.
	/// </summary>
	private readonly float height = 5.74f;

    public void SetData(Data.EpisodePackage _package, int index, System.Action groupOpenCallback = null) {
		Debugger.Assert(_package != null, "Episode.SetData : _package is null");
		package = _package;

		// These lines undo what SetEmpty hides, since a pooled tile can be reused in either role.
		comingSoonText.SetActive(false);
		episodeImage.gameObject.SetActive(true);
		episodeName.gameObject.SetActive(true);
		buttonCollider.enabled = true;

		episodeName.text = package.display;
		episodeName.Commit();

		if (!package.isLocked) {
			unlockCondition.Disable();
			playButton.SetActive(true);
			episodeImage.spriteName = "img_ep_" + package.name;

			package.record.isOpen = true;
			package.SaveContext();
            Platform.SafeCallback(groupOpenCallback);
		} else {
			unlockCondition.Enable(package);
			playButton.SetActive(false);
			episodeImage.spriteName = "img_ep_locked_" + package.name;
		}

        // A locked package still opens once the player holds at least one of its purchase items.
        // The record is saved, so later calls skip this step.
        if (!package.record.isOpen && package.iap != null && Wallet.GetItemCount(package.iap) > 0) {
			package.record.isOpen = true;
			package.SaveContext();
            Platform.SafeCallback(groupOpenCallback);
		}

		open.SetActive(false);

		// The saved record, not isLocked, decides the final look. A package opened earlier stays
		// open even if isLocked is now true.
		if (package.record.isOpen) {
			unlockCondition.Disable();
			playButton.SetActive(true);
			bestStage.text = package.record.bestStage.ToString();
			episodeBg.spriteName = "btn_ep";
			episodeImage.spriteName = "img_ep_" + package.name;

			unLockBestInfo.SetActive(true);
			lockBestInfo.SetActive(false);

			// For an opened episode not yet entered, the "open" marker replaces the best-stage
			// info, except when num is 0.
			if (!package.record.isEntered && package.num != 0) {
				open.SetActive(true);
				unLockBestInfo.SetActive(false);
			}
		} else {
			unlockCondition.Enable(package);
			playButton.SetActive(false);
			episodeBg.spriteName = "btn_ep_locked";
			episodeImage.spriteName = "img_ep_locked_" + package.name;

			unLockBestInfo.SetActive(false);
			lockBestInfo.SetActive(true);
		}

		bestStage.Commit();
	}

	public void SetEmpty() {
		episodeName.gameObject.SetActive(false);
		lockBestInfo.SetActive(false);
		unLockBestInfo.SetActive(false);
		open.SetActive(false);
		unlockCondition.gameObject.SetActive(false);
		playButton.SetActive(false);
		buttonCollider.enabled = false;
		comingSoonText.SetActive(true);
		episodeImage.gameObject.SetActive(false);
	}

	public float GetHeight() {
		return height;
	}

	void OnClickEpisode(tk2dUIItem item) {
		Debugger.Assert(item != null, "Episode.OnClickEpisode : item is null");
		BMSoundHelper.Play( "button_click" );
		Scene.SendMessage<GroupSceneHandler>("OnClickEpisode", package);
	}
}
