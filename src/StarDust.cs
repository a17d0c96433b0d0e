/*
 * Drives one stardust sprite. Init either shows the sprite and starts an endless wobble along a
 * curved path with a blinking sprite swap, or hides it and stops the wobble.
 * AnimationRemoveStarDust cancels the wobble and plays a hop-and-fall sequence that deactivates
 * the sprite. The two tweener fields are the shared state: the blink coroutine loops only while
 * the idle tweener is set, and OnDisable kills both tweeners and stops the coroutine.
 */
using UnityEngine;
using System.Collections;
using PriveLio.Diagnostics;
using BMCommon;

public class StarDust : MonoBehaviour
{
	public tk2dSprite starDust;
	/// <summary>
	/// Non-null while the idle wobble runs; the blink loop checks it on each cycle to decide
	/// whether to continue.
	/// </summary>
	Holoville.HOTween.Tweener stardustIdleTweener;
	Holoville.HOTween.Sequence stardustRemoveTweener;
	Vector3 orgPos;

	void Awake()
	{

	}
	/// <summary>
	/// The blink coroutine only loops while an idle tweener exists; AnimationStardustIdle starts it
	/// again once it has made one.
	/// </summary>
	void OnEnable()
	{
		StartCoroutine ("CoAnimationStarDustEye");
	}
	void OnDisable()
	{
		if (stardustIdleTweener != null)
		{
			stardustIdleTweener.Kill ();
			stardustIdleTweener = null;
		}

		if (stardustRemoveTweener != null)
		{
			stardustRemoveTweener.Kill ();
			stardustRemoveTweener = null;
		}

		StopCoroutine ("CoAnimationStarDustEye");
	}

	public void Init( bool isActive )
	{
		starDust.spriteName = "stardust_gray";
		starDust.gameObject.SetActive( isActive );

		if( isActive ) {
			AnimationStardustIdle();
		} else {
			StopAnimationStardustIdle();
		}
	}
	public void AnimationStardustIdle()
	{
		// Capturing only on the first call stops repeated calls from raising the sprite another
		// 0.13 each time, because the next line has already moved it to the raised spot.
		if (orgPos == Vector3.zero) {
			orgPos = starDust.transform.localPosition;
			orgPos.y += 0.13f;
		}

		if (stardustIdleTweener != null) {
			stardustIdleTweener.Kill ();
		}

		starDust.transform.localPosition = orgPos;

		// Nine points trace a loop left of the centre and then one to the right, passing through
		// orgPos at the start, middle and end, so each 2.5 s cycle joins the next without a jump.
		Vector3[] path = {
			orgPos,
			new Vector3(orgPos.x - 0.08f,	orgPos.y - 0.08f,	orgPos.z),
			new Vector3(orgPos.x - 0.1f,	orgPos.y,			orgPos.z),
			new Vector3(orgPos.x - 0.08f,	orgPos.y + 0.08f,	orgPos.z),

			orgPos,
			new Vector3(orgPos.x + 0.08f,	orgPos.y - 0.08f,	orgPos.z),
			new Vector3(orgPos.x + 0.1f,	orgPos.y,			orgPos.z),
			new Vector3(orgPos.x + 0.08f,	orgPos.y + 0.08f,	orgPos.z),
			orgPos

		};

		Holoville.HOTween.TweenParms tParms = new Holoville.HOTween.TweenParms()
		.Prop("localPosition", new Holoville.HOTween.Plugins.PlugVector3Path(path,Holoville.HOTween.PathType.Curved))
		.Loops(-1).Ease(Holoville.HOTween.EaseType.Linear);
	
		stardustIdleTweener = Holoville.HOTween.HOTween.To(starDust.transform, 2.5f, tParms);
		// Stopping before starting keeps a single blink loop running, even when this is called
		// while one is already active.
		StopCoroutine ("CoAnimationStarDustEye");
		StartCoroutine ("CoAnimationStarDustEye");

	}

	IEnumerator CoAnimationStarDustEye()
	{
		while (stardustIdleTweener != null) {
		
			starDust.spriteName = "stardust_gray";
			yield return new WaitForSeconds( 1f );
			starDust.spriteName = "stardust_gray_ani";
			yield return new WaitForSeconds( 0.2f );
		
		}
	}
	public void StopAnimationStardustIdle()
	{
		if( stardustIdleTweener != null ) {
			stardustIdleTweener.Kill();
			stardustIdleTweener = null;
		}
	}
	public void StopAnimationRemoveStarDust()
	{
		if (stardustRemoveTweener != null) {
			stardustRemoveTweener.Kill ();
			stardustRemoveTweener = null;
		}
	}

	public void AnimationRemoveStarDust( bool isToRight )
	{
		StartCoroutine (CoRemoveStarDust(isToRight));
	}

	IEnumerator CoRemoveStarDust( bool isToRight )
	{
		// Both stops come first so that an earlier wobble or removal cannot keep writing
		// localPosition during this flight.
		StopAnimationStardustIdle ();
		StopAnimationRemoveStarDust ();

		Vector3 startPos = starDust.transform.localPosition;
		startPos.z -= 1.5f;

		Holoville.HOTween.Sequence blockerSeq = new Holoville.HOTween.Sequence();
		// Kept so that a later flight, StopAnimationRemoveStarDust and OnDisable can kill it.
		stardustRemoveTweener = blockerSeq;
		// 1. 약간 올라갔다 떨어짐
		Vector3 targetMiddlePos = startPos;
		// The sprite rises 1.5 cells and shifts 0.7 cells toward the isToRight side over 0.4 s. It
		// then drops 2.2 cells over another 0.4 s, ending 0.7 cells below its start, and is
		// deactivated on landing. With the trailing 0.5 s interval the sequence lasts 1.3 s.
		targetMiddlePos.y += AccessOption.CELL_SCALE * 1.5f;
		targetMiddlePos.x = targetMiddlePos.x + ( isToRight? AccessOption.CELL_SCALE * 0.7f : -AccessOption.CELL_SCALE * 0.7f );
		Vector3 targetPos = targetMiddlePos;
		targetPos.y -= AccessOption.CELL_SCALE * 2.2f;

		Holoville.HOTween.TweenParms tParms = new Holoville.HOTween.TweenParms()
			.Prop( "localPosition", targetMiddlePos ).Ease( Holoville.HOTween.EaseType.EaseOutSine );
		blockerSeq.Insert (0f, Holoville.HOTween.HOTween.To( starDust.transform, 0.4f, tParms ));
		blockerSeq.Insert (0f, starDust.gameObject.Round( 1, 0.8f ));

		tParms = new Holoville.HOTween.TweenParms()
			.Prop( "localPosition", targetPos ).Ease( Holoville.HOTween.EaseType.EaseInOutQuad ).OnComplete ( () => starDust.gameObject.SetActive(false) );
		blockerSeq.Insert (0.4f, Holoville.HOTween.HOTween.To( starDust.transform, 0.4f, tParms ));

		blockerSeq.AppendInterval ( 0.5f );
		blockerSeq.Play();

		// This wait does not gate the 1.3 s sequence, which runs on by itself.
		yield return new WaitForSeconds( 0.5f );
	}
}
