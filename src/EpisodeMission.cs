/*
 * Shows one mission row: a target block count with its coin and score bonuses, and a "burn"
 * highlight. The highlight fades a foreground sprite in and pulses the row's scale with HOTween.
 * Set clears both effects, so a reused row starts plain.
 */
using UnityEngine;

public class EpisodeMission : MonoBehaviour {
	public tk2dBaseSprite fg;
	public tk2dSprite block;
	public tk2dSprite blockStar;
	public tk2dSprite coinIcon;

	public tk2dTextMesh blockCount;
	public tk2dTextMesh coin;
	public tk2dTextMesh score;

	Holoville.HOTween.Tweener burnTweener;
	
	public void Set(string spriteName, int targetCount) {
		blockCount.text = targetCount.ToString();
		coin.text = "+" + EpisodeHelper.GetCoinBonus(targetCount);
		score.text = "+" + EpisodeHelper.GetScoreBonus(targetCount);

		blockCount.Commit();
		coin.Commit();
		score.Commit();

		block.spriteName = spriteName.ToLower();
		// The star sprite uses the first letter of the lowercased name, so "Red" gives "star_r".
		blockStar.spriteName = "star_" + spriteName.ToLower()[0];

		Holoville.HOTween.HOTween.Kill(fg);
		fg.color = new Color(fg.color.r, fg.color.g, fg.color.b, 0f);
		transform.localScale = Vector3.one;

		if (burnTweener != null ) {
			burnTweener.Kill();
			burnTweener = null;
		}

	}

	public void ShowBurn(bool isShow) {
		if (isShow) {
			// An alpha of 1 means the burn is already on, so repeated calls start no new fade.
			if (fg.color.a != 1f) {
				float fadeTime = 0.5f;
				Holoville.HOTween.HOTween.To(fg, fadeTime, "color", new Color(fg.color.r, fg.color.g, fg.color.b, 1f));

				// Loops(-1) yoyos the scale between normal size and 1.05 until the tweener is
				// killed.
				if (burnTweener == null ) 
				burnTweener = Holoville.HOTween.HOTween.To( transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1.05f, 1.05f,1f)).Loops(-1, Holoville.HOTween.LoopType.Yoyo) );
			}
		} else {
			if ( burnTweener != null ) {
				burnTweener.Kill();
				burnTweener = null;
			}
			transform.localScale = Vector3.one;
			Holoville.HOTween.HOTween.Kill(fg);
				fg.color = new Color(fg.color.r, fg.color.g, fg.color.b, 0f); 
		}
	}
}
