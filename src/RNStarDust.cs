/*
 * Animates a star-dust sprite: an endless idle drift around a point just above its first position,
 * a blink that swaps sprite names while that drift exists, and a removal hop that lifts the dust
 * sideways, drops it and hides it. Enabling starts the blink coroutine, and disabling kills both
 * tweens and stops it. Init resets the sprite name and starts or stops the drift.
 */
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;
public class RNStarDust : MonoBehaviour
{
	public tk2dSprite starDust;
	private Tweener stardustIdleTweener;
	private Tweener stardustRemoveTweener;
	private Vector3 orgPos;
	private void Awake()
	{
	}
	private void OnEnable()
	{
		// The blink loop checks the idle tween only when it starts and after each pair of waits,
		// so it runs only if a drift already exists at this point.
		base.StartCoroutine("CoAnimationStarDustEye");
	}
	private void OnDisable()
	{
		// Clearing the field as well as killing the tween makes the blink loop's condition fail.
		if (this.stardustIdleTweener != null)
		{
			this.stardustIdleTweener.Kill();
			this.stardustIdleTweener = null;
		}
		if (this.stardustRemoveTweener != null)
		{
			this.stardustRemoveTweener.Kill();
			this.stardustRemoveTweener = null;
		}
		base.StopCoroutine("CoAnimationStarDustEye");
	}
	public void Init(bool isActive)
	{
		this.starDust.spriteName = "stardust_gray";
		this.starDust.gameObject.SetActive(isActive);
		if (isActive)
		{
			this.AnimationStardustIdle();
		}
		else
		{
			this.StopAnimationStardustIdle();
		}
	}
	public void AnimationStardustIdle()
	{
		// Vector3.zero marks the point as unset, so it is taken only once and repeat calls do not
		// keep raising it. For example, a start at (0.5, 0.2, 0) gives (0.5, 0.33, 0).
		if (this.orgPos == Vector3.zero)
		{
			this.orgPos = this.starDust.transform.localPosition;
			this.orgPos.y += 0.13f;
		}
		if (this.stardustIdleTweener != null)
		{
			this.stardustIdleTweener.Kill();
		}
		this.starDust.transform.localPosition = this.orgPos;
		// The curve swings left and back, then right and back, and ends where it began, so each
		// endless 2.5-second loop joins the next without a jump.
		Vector3[] path = new Vector3[]
		{
			this.orgPos,
			new Vector3(this.orgPos.x - 0.08f, this.orgPos.y - 0.08f, this.orgPos.z),
			new Vector3(this.orgPos.x - 0.1f, this.orgPos.y, this.orgPos.z),
			new Vector3(this.orgPos.x - 0.08f, this.orgPos.y + 0.08f, this.orgPos.z),
			this.orgPos,
			new Vector3(this.orgPos.x + 0.08f, this.orgPos.y - 0.08f, this.orgPos.z),
			new Vector3(this.orgPos.x + 0.1f, this.orgPos.y, this.orgPos.z),
			new Vector3(this.orgPos.x + 0.08f, this.orgPos.y + 0.08f, this.orgPos.z),
			this.orgPos
		};
		TweenParms parm = new TweenParms().Prop("localPosition", new PlugVector3Path(path, PathType.Curved)).Loops(-1).Ease(EaseType.Linear);
		this.stardustIdleTweener = HOTween.To(this.starDust.transform, 2.5f, parm);
	}
	private System.Collections.IEnumerator CoAnimationStarDustEye()
	{
		while (this.stardustIdleTweener != null)
		{
			this.starDust.spriteName = "stardust_gray";
			yield return new WaitForSeconds(1f);
			this.starDust.spriteName = "stardust_gray_ani";
			yield return new WaitForSeconds(0.2f);
		}
		yield break;
	}
	public void StopAnimationStardustIdle()
	{
		if (this.stardustIdleTweener != null)
		{
			this.stardustIdleTweener.Kill();
			this.stardustIdleTweener = null;
		}
	}
	public void StopAnimationRemoveStarDust()
	{
		if (this.stardustRemoveTweener != null)
		{
			this.stardustRemoveTweener.Kill();
			this.stardustRemoveTweener = null;
		}
	}
	public void AnimationRemoveStarDust(bool isToRight)
	{
		base.StartCoroutine(this.CoRemoveStarDust(isToRight));
	}
	private System.Collections.IEnumerator CoRemoveStarDust(bool isToRight)
	{
		// The drift is stopped before the position is read so that its path tween no longer moves
		// the sprite, and the hop starts from wherever the drift left it.
		this.StopAnimationStardustIdle();
		this.StopAnimationRemoveStarDust();
		Vector3 startPos = this.starDust.transform.localPosition;
		startPos.z -= 1.5f;
		Sequence blockerSeq = new Sequence();
		Vector3 targetMiddlePos = startPos;
		// With cell size c, the dust rises 1.5c and moves 0.7c sideways in 0.4 s. It then falls
		// 2.2c in the next 0.4 s, which ends 0.7c below its start, and then it is hidden.
		targetMiddlePos.y += RNAccessOption.CELL_SCALE * 1.5f;
		targetMiddlePos.x += ((!isToRight) ? (-RNAccessOption.CELL_SCALE) : RNAccessOption.CELL_SCALE) * 0.7f;
		Vector3 targetPos = targetMiddlePos;
		targetPos.y -= RNAccessOption.CELL_SCALE * 2.2f;
		TweenParms parm = new TweenParms().Prop("localPosition", targetMiddlePos).Ease(EaseType.EaseOutSine);
		blockerSeq.Insert(0f, HOTween.To(this.starDust.transform, 0.4f, parm));
		blockerSeq.Insert(0f, this.starDust.gameObject.Round(1, 0.8f, true));
		parm = new TweenParms().Prop("localPosition", targetPos).Ease(EaseType.EaseInOutQuad).OnComplete(delegate()
		{
			this.starDust.gameObject.SetActive(false);
		});
		blockerSeq.Insert(0.4f, HOTween.To(this.starDust.transform, 0.4f, parm));
		blockerSeq.AppendInterval(0.5f);
		blockerSeq.Play();
		yield return new WaitForSeconds(0.5f);
		yield break;
	}
}
