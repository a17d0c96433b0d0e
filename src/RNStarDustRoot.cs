/*
 * Shows a goal's remaining life as a row of small star-dust icons, plus one large star dust for
 * the last life, and animates their removal. Init stores the life count, a colour index and a
 * colour name, then Set shows the first life-1 icons and hides the large star dust and both
 * particle systems. Each RemoveStarDust call lowers life by one and animates away the highest icon
 * still shown. AllRemoveStarDust takes the last life: the large star dust dips, flies to a target,
 * pulses, updates the mission UI, then hides and hands parent back to BMPool.
 * AllRemoveStarDustAtOnce first clears every remaining icon, then plays the same sequence.
 */
using PriveLio.Diagnostics;
using Holoville.HOTween;
using UnityEngine;
public class RNStarDustRoot : MonoBehaviour
{
	public RNStarDust[] starDusts;
	public ParticleSystem particleStarDust;
	public ParticleSystem particle;
	public tk2dSprite stardustParent;
	public Material[] particleStardustMat;
	private Vector3 orgPos = new Vector3(0f, 0.563f, -1f);
	private int life;
	private int color;
	private string strColor;
	public void Init(int _life, int _color, string _strColor)
	{
		base.gameObject.SetActive(true);
		this.life = _life;
		this.color = _color;
		this.strColor = _strColor;
		this.Set();
	}
	private void Set()
	{
		int i = 0;
		int count = this.starDusts.Length;
		while (i < count)
		{
			// Icon i is shown while i < life-1. For example, with life 3 only icons 0 and 1 are
			// shown, because the third life is the large star dust.
			this.starDusts[i].Init(this.life - 1 > i);
			i++;
		}
		// color must be a valid index into particleStardustMat.
		this.particleStarDust.GetComponent<Renderer>().material = this.particleStardustMat[this.color];
		this.particleStarDust.gameObject.SetActive(false);
		this.stardustParent.gameObject.SetActive(false);
		// Puts back the position that an earlier collection tween moved, so a reused root starts
		// again from orgPos.
		this.stardustParent.transform.localPosition = this.orgPos;
		this.particle.gameObject.SetActive(false);
	}
	public void RemoveStarDust(bool isToRight)
	{
		this.life--;
		// After the decrement, life-1 is the highest icon still shown. For example, life 3 becomes
		// 2 and icon 1 goes. When life reaches 0 here, only an error is logged, because the last
		// life is taken by AllRemoveStarDust.
		if (this.life > 0)
		{
			this.starDusts[this.life - 1].AnimationRemoveStarDust(isToRight);
		}
		else
		{
			Debug.LogError("RemoveStarDust : " + this.life);
		}
	}
	public void AllRemoveStarDust(Vector3 targetPos, GameObject parent, float size)
	{
		Debugger.Assert(true, "StarDustRoot.AllRemoveStarDust : targetPos is null");
		Debugger.Assert(parent != null, "StarDustRoot.AllRemoveStarDust : parent is null");
		this.life--;
		this.stardustParent.gameObject.SetActive(true);
		this.stardustParent.spriteName = "ani_stardust_" + this.strColor + "1";
		Vector3 startPos = this.stardustParent.transform.position;
		// Keeps the flight in the x/y plane at the star dust's own depth. The landing point is
		// raised by half of size and moved 0.04 left.
		targetPos.z = startPos.z;
		targetPos.y += size * 0.5f;
		targetPos.x -= 0.04f;
		// For example, a parent x scale of 2 gives 0.35.
		float scaleParent = 0.7f / parent.transform.localScale.x;
		// Timeline: 0–0.4 s dip 1.5 cells down; 0.4–0.8 s fly to target; 0.6–0.8 s scale to
		// scaleParent; 0.8–0.9 s scale to 0.875 with sprite frame 0; 0.9–1.1 s back to scaleParent
		// with particle and sound; 0–0.8 s spin; then a 0.3 s pause.
		Sequence blockerSeq = new Sequence(new SequenceParms().OnComplete(delegate()
		{
			this.stardustParent.gameObject.SetActive(false);
			// parent goes back to the pool only after the whole sequence, pause included, has
			// played.
			BMPool.Abandon(parent);
		}));
		Vector3 targetMiddlePos = startPos;
		targetMiddlePos.y -= RNAccessOption.CELL_SCALE * 1.5f;
		TweenParms parm = new TweenParms().Prop("position", targetMiddlePos).Ease(EaseType.EaseOutSine);
		blockerSeq.Insert(0f, HOTween.To(this.stardustParent.transform, 0.4f, parm));
		parm = new TweenParms().Prop("position", targetPos).Ease(EaseType.EaseInOutQuad);
		blockerSeq.Insert(0.4f, HOTween.To(this.stardustParent.transform, 0.4f, parm));
		parm = new TweenParms().Prop("localScale", Vector3.one * scaleParent).OnComplete(delegate()
		{
			// RequireReceiver makes Unity log an error if no receiver handles the message.
			Scene.SendMessage<RNPlaySceneHandler>("UpdateClearMissionUI", null, SendMessageOptions.RequireReceiver);
		});
		blockerSeq.Insert(0.6f, HOTween.To(this.stardustParent.transform, 0.2f, parm));
		parm = new TweenParms().Prop("localScale", Vector3.one * 0.875f).OnStart(delegate()
		{
			this.stardustParent.spriteName = "ani_stardust_" + this.strColor + "0";
		});
		blockerSeq.Insert(0.8f, HOTween.To(this.stardustParent.transform, 0.1f, parm));
		parm = new TweenParms().Prop("localScale", Vector3.one * scaleParent).OnStart(delegate()
		{
			this.particle.gameObject.SetActive(true);
			BMSoundHelper.Play("goal_get", false, 1f);
		});
		blockerSeq.Insert(0.9f, HOTween.To(this.stardustParent.transform, 0.2f, parm));
		// One full clockwise turn over 0.8 s, running alongside the dip and flight.
		blockerSeq.Insert(0f, this.stardustParent.gameObject.Round(1, 0.8f, true));
		// Extends the sequence past its last tween at 1.1 s, so OnComplete fires at about 1.4 s.
		blockerSeq.AppendInterval(0.3f);
		blockerSeq.Play();
	}
	public void AllRemoveStarDustAtOnce(Vector3 targetPos, GameObject parent, float size, bool isToRight)
	{
		Debugger.Assert(true, "StarDustRoot.AllRemoveStarDust : targetPos is null");
		Debugger.Assert(parent != null, "StarDustRoot.AllRemoveStarDust : parent is null");
		// For example, with life 3: 2, then icons 1 and 0 are removed while life falls to 0, and
		// the final decrement leaves life at -1.
		this.life--;
		while (this.life > 0)
		{
			this.starDusts[this.life - 1].AnimationRemoveStarDust(isToRight);
			this.life--;
		}
		this.life--;
		// From here the timeline is the same as in AllRemoveStarDust.
		this.stardustParent.gameObject.SetActive(true);
		this.stardustParent.spriteName = "ani_stardust_" + this.strColor + "1";
		Vector3 startPos = this.stardustParent.transform.position;
		targetPos.z = startPos.z;
		targetPos.y += size * 0.5f;
		targetPos.x -= 0.04f;
		float scaleParent = 0.7f / parent.transform.localScale.x;
		Sequence blockerSeq = new Sequence(new SequenceParms().OnComplete(delegate()
		{
			this.stardustParent.gameObject.SetActive(false);
			BMPool.Abandon(parent);
		}));
		Vector3 targetMiddlePos = startPos;
		targetMiddlePos.y -= RNAccessOption.CELL_SCALE * 1.5f;
		TweenParms parm = new TweenParms().Prop("position", targetMiddlePos).Ease(EaseType.EaseOutSine);
		blockerSeq.Insert(0f, HOTween.To(this.stardustParent.transform, 0.4f, parm));
		parm = new TweenParms().Prop("position", targetPos).Ease(EaseType.EaseInOutQuad);
		blockerSeq.Insert(0.4f, HOTween.To(this.stardustParent.transform, 0.4f, parm));
		parm = new TweenParms().Prop("localScale", Vector3.one * scaleParent).OnComplete(delegate()
		{
			Scene.SendMessage<RNPlaySceneHandler>("UpdateClearMissionUI", null, SendMessageOptions.RequireReceiver);
		});
		blockerSeq.Insert(0.6f, HOTween.To(this.stardustParent.transform, 0.2f, parm));
		parm = new TweenParms().Prop("localScale", Vector3.one * 0.875f).OnStart(delegate()
		{
			this.stardustParent.spriteName = "ani_stardust_" + this.strColor + "0";
		});
		blockerSeq.Insert(0.8f, HOTween.To(this.stardustParent.transform, 0.1f, parm));
		parm = new TweenParms().Prop("localScale", Vector3.one * scaleParent).OnStart(delegate()
		{
			this.particle.gameObject.SetActive(true);
			BMSoundHelper.Play("goal_get", false, 1f);
		});
		blockerSeq.Insert(0.9f, HOTween.To(this.stardustParent.transform, 0.2f, parm));
		blockerSeq.Insert(0f, this.stardustParent.gameObject.Round(1, 0.8f, true));
		blockerSeq.AppendInterval(0.3f);
		blockerSeq.Play();
	}
}
