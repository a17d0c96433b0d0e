using PriveLio.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;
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
		base.StartCoroutine("CoAnimationStarDustEye");
	}
	private void OnDisable()
	{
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
		// The base position is captured once, on the first call. Zero means "not captured yet",
		// and later calls reuse it.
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
		// Loops(-1) repeats forever, so the tween must be killed explicitly, as OnDisable and
		// StopAnimationStardustIdle do.
		TweenParms parm = new TweenParms().Prop("localPosition", new PlugVector3Path(path, PathType.Curved)).Loops(-1).Ease(EaseType.Linear);
		this.stardustIdleTweener = HOTween.To(this.starDust.transform, 2.5f, parm);
	}
	private System.Collections.IEnumerator CoAnimationStarDustEye()
	{
		// Blinking runs only while the idle tween exists. If OnEnable fires before Init starts the
		// idle tween, this coroutine ends at once and does not restart until the next enable.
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
	/// <summary>
	/// The arc rises 1.5 cells and shifts 0.7 cell sideways, then drops 2.2 cells, so it ends 0.7
	/// cell below its start. All targets carry z lowered by 1.5. The sprite is hidden when the drop
	/// ends, at 0.8 s.
	/// </summary>
	private System.Collections.IEnumerator CoRemoveStarDust(bool isToRight)
	{
		this.StopAnimationStardustIdle();
		this.StopAnimationRemoveStarDust();
		Vector3 startPos = this.starDust.transform.localPosition;
		startPos.z -= 1.5f;
		Sequence blockerSeq = new Sequence();
		Vector3 targetMiddlePos = startPos;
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
		// Returns after 0.5 s while the sequence keeps running to about 1.3 s, so callers must not
		// assume the dust is gone yet.
		yield return new WaitForSeconds(0.5f);
		yield break;
	}
}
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
		int num = this.starDusts.Length;
		while (i < num)
		{
			// Only life - 1 small dusts are shown. With life 3, indices 0 and 1 are active. The
			// last life is shown by stardustParent.
			this.starDusts[i].Init(this.life - 1 > i);
			i++;
		}
		this.particleStarDust.GetComponent<Renderer>().material = this.particleStardustMat[this.color];
		this.particleStarDust.gameObject.SetActive(false);
		this.stardustParent.gameObject.SetActive(false);
		this.stardustParent.transform.localPosition = this.orgPos;
		this.particle.gameObject.SetActive(false);
	}
	public void RemoveStarDust(bool isToRight)
	{
		// After the decrement, index life - 1 is the last active dust. With life 3, life becomes 2
		// and index 1 flies off. This matches the layout made in Set.
		this.life--;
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
		Vector3 orgPos = this.stardustParent.transform.position;
		// The z value is copied from the current position so the flight stays at one depth. The y
		// value is raised by half of size; size 1 lifts it by 0.5.
		targetPos.z = orgPos.z;
		targetPos.y += size * 0.5f;
		targetPos.x -= 0.04f;
		// This is 0.7 divided by the parent's x scale. A parent scale of 0.5 gives 1.4, and a
		// scale of 2 gives 0.35.
		float scaleParent = 0.7f / parent.transform.localScale.x;
		// The parent goes back to the pool only when the whole sequence completes, about 1.4 s. It
		// must not be reused or abandoned elsewhere before then.
		Sequence blockerSeq = new Sequence(new SequenceParms().OnComplete(delegate()
		{
			this.stardustParent.gameObject.SetActive(false);
			BMPool.Abandon(parent);
		}));
		Vector3 vector = orgPos;
		vector.y -= RNAccessOption.CELL_SCALE * 1.5f;
		TweenParms parm = new TweenParms().Prop("position", vector).Ease(EaseType.EaseOutSine);
		blockerSeq.Insert(0f, HOTween.To(this.stardustParent.transform, 0.4f, parm));
		parm = new TweenParms().Prop("position", targetPos).Ease(EaseType.EaseInOutQuad);
		blockerSeq.Insert(0.4f, HOTween.To(this.stardustParent.transform, 0.4f, parm));
		parm = new TweenParms().Prop("localScale", Vector3.one * scaleParent).OnComplete(delegate()
		{
			Scene.SendMessage<RNPlaySceneHandler>("UpdateClearMissionUI", null, SendMessageOptions.RequireReceiver);
		});
		// Timeline: the dust drops for 0–0.4 s, flies to the target for 0.4–0.8 s, and grows for
		// 0.6–0.8 s, then the mission UI is updated. It swaps sprite and shrinks to 0.875 for
		// 0.8–0.9 s, then grows back with particle and sound for 0.9–1.1 s. A 0.3 s hold follows.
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
	public void AllRemoveStarDustAtOnce(Vector3 targetPos, GameObject parent, float size, bool isToRight)
	{
		Debugger.Assert(true, "StarDustRoot.AllRemoveStarDust : targetPos is null");
		Debugger.Assert(parent != null, "StarDustRoot.AllRemoveStarDust : parent is null");
		this.life--;
		// This sends off every remaining small dust, from the highest index down, before the
		// parent flight starts.
		while (this.life > 0)
		{
			this.starDusts[this.life - 1].AnimationRemoveStarDust(isToRight);
			this.life--;
		}
		this.life--;
		this.stardustParent.gameObject.SetActive(true);
		this.stardustParent.spriteName = "ani_stardust_" + this.strColor + "1";
		Vector3 orgPos = this.stardustParent.transform.position;
		targetPos.z = orgPos.z;
		targetPos.y += size * 0.5f;
		targetPos.x -= 0.04f;
		float scaleParent = 0.7f / parent.transform.localScale.x;
		Sequence blockerSeq = new Sequence(new SequenceParms().OnComplete(delegate()
		{
			this.stardustParent.gameObject.SetActive(false);
			BMPool.Abandon(parent);
		}));
		Vector3 vector = orgPos;
		vector.y -= RNAccessOption.CELL_SCALE * 1.5f;
		TweenParms parm = new TweenParms().Prop("position", vector).Ease(EaseType.EaseOutSine);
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
public class BlockShine : BMRecycler
{
	public static int Count;
	private Sequence seq;
	public override void Reset()
	{
		base.Reset();
		// Count tracks live shines. Every Reset must be paired with a Release, or the count
		// drifts.
		BlockShine.Count++;
		this.seq = new Sequence(new SequenceParms().OnComplete(delegate()
		{
			BMPool.Abandon(base.gameObject);
		}));
		// Scale is set to 1.2 first, so the From tween grows the shine from zero up to 1.2 over
		// 0.5 s. It then shrinks back to zero between 1 s and 1.5 s, and the object returns itself
		// to the pool.
		base.transform.localScale = Vector3.one * 1.2f;
		this.seq.Insert(0f, base.gameObject.Round(1, 4f, true));
		this.seq.Insert(0f, HOTween.From(base.transform, 0.5f, "localScale", Vector3.zero));
		this.seq.Insert(1f, HOTween.To(base.transform, 0.5f, "localScale", Vector3.zero));
		this.seq.Play();
	}
	public override void Release()
	{
		base.Release();
		if (this.seq != null)
		{
			this.seq.Kill();
		}
		this.seq = null;
		BlockShine.Count--;
	}
}
public class BlockerMission : MonoBehaviour
{
	public GameObject[] objBlockers;
	private tk2dSprite[] icons;
	private tk2dSprite[] states;
	private tk2dTextMesh[] texts;
	/// <summary>
	/// Each value holds two numbers: [0] is the target count and [1] is the collected count. The
	/// keys array fixes which objBlockers slot shows each key.
	/// </summary>
	public Dictionary<int, int[]> blockers;
	private int[] keys;
	/// <summary>
	/// Must run before the other methods, because icons, states and texts are only looked up here,
	/// once. It also clears keys, so BlockerMissionToString returns empty until blockers are set
	/// again.
	/// </summary>
	public void Init()
	{
		this.keys = null;
		if (this.icons == null)
		{
			int num = this.objBlockers.Length;
			this.icons = new tk2dSprite[num];
			this.states = new tk2dSprite[num];
			this.texts = new tk2dTextMesh[num];
			for (int i = 0; i < num; i++)
			{
				this.icons[i] = this.objBlockers[i].transform.Find("Icon").GetComponent<tk2dSprite>();
				this.states[i] = this.objBlockers[i].transform.Find("Icon/State").GetComponent<tk2dSprite>();
				this.texts[i] = this.objBlockers[i].transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
		}
	}
	public void InitForBlockers(Dictionary<int, int> _blockers)
	{
		Debugger.Assert(_blockers != null, "BlockerMission.InitForBlockers : blockers is null");
		this.blockers = new Dictionary<int, int[]>();
		this.keys = _blockers.Keys.ToArray<int>();
		for (int i = 0; i < this.keys.Length; i++)
		{
			this.blockers.Add(this.keys[i], new int[]
			{
				_blockers[this.keys[i]],
				0	
			});
		}
		this.ResetGoalUI();
		this.ReArrangeGoalUI();
	}
	/// <summary>
	/// Parses the format written by BlockerMissionToString, for example "3,10,2/50,5,0". An empty
	/// part makes Convert.ToInt32 throw FormatException, and a repeated key makes Dictionary.Add
	/// throw.
	/// </summary>
	public void LoadBlockerMission(string blockerMissions)
	{
		string[] array = blockerMissions.Split(new char[]
		{
			'/'
		});
		this.blockers = new Dictionary<int, int[]>();
		for (int i = 0; i < array.Length; i++)
		{
			string[] array2 = array[i].Split(new char[]
			{
				','
			});
			this.blockers.Add(Convert.ToInt32(array2[0]), new int[]
			{
				Convert.ToInt32(array2[1]),
				Convert.ToInt32(array2[2])
			});
		}
		this.keys = this.blockers.Keys.ToArray<int>();
		this.ResetGoalUI();
		this.ReArrangeGoalUI();
	}
	/// <summary>
	/// Output is key,target,collected per goal, with goals separated by "/". LoadBlockerMission
	/// reads the same format back.
	/// </summary>
	public string BlockerMissionToString()
	{
		if (this.keys == null)
		{
			return string.Empty;
		}
		string text = string.Empty;
		for (int i = 0; i < this.keys.Length; i++)
		{
			if (i == 0)
			{
				string text2 = text;
				text = string.Concat(new object[]
				{
					text2,
					this.keys[i],
					",",
					this.blockers[this.keys[i]][0],
					",",
					this.blockers[this.keys[i]][1]
				});
			}
			else
			{
				string text2 = text;
				text = string.Concat(new object[]
				{
					text2,
					"/",
					this.keys[i],
					",",
					this.blockers[this.keys[i]][0],
					",",
					this.blockers[this.keys[i]][1]
				});
			}
		}
		return text;
	}
	public void Set(tk2dTextMesh text, int remainCount, int targetCount)
	{
		Debugger.Assert(text != null, "BlockerMission.Set : text is null");
		// The collected count is clamped for display only, so 12 collected of 10 shows "10/10".
		remainCount = Mathf.Min(remainCount, targetCount);
		text.text = string.Format("{0}/{1}", remainCount, targetCount);
		text.Commit();
	}
	public GameObject GetBlockerIcon(int blockNum)
	{
		blockNum = this.ChangeBlockNum(blockNum);
		int num = Array.IndexOf<int>(this.keys, blockNum);
		if (num > -1)
		{
			return this.icons[num].gameObject;
		}
		return null;
	}
	private int ChangeBlockNum(int blockNum)
	{
		// Block numbers 50 to 54 are folded into 50, so all of them count toward a single goal.
		if (50 <= blockNum && blockNum <= 54)
		{
			blockNum = 50;
		}
		return blockNum;
	}
	public void CollectBlocker(int blockNum)
	{
		blockNum = this.ChangeBlockNum(blockNum);
		int num = Array.IndexOf<int>(this.keys, blockNum);
		if (num > -1)
		{
			this.blockers[blockNum][1]++;
			this.Set(this.texts[num], this.blockers[blockNum][1], this.blockers[blockNum][0]);
		}
	}
	public bool IsMissionComplete()
	{
		// With no keys the loop never runs, so an empty mission reports complete.
		Debugger.Assert(this.keys != null, "BlockerMission.IsMissionComplete.keys is null");
		for (int i = 0; i < this.keys.Length; i++)
		{
			if (this.blockers[this.keys[i]][1] < this.blockers[this.keys[i]][0])
			{
				return false;
			}
		}
		return true;
	}
	public bool IsMissionBlocker(int blockNum)
	{
		blockNum = this.ChangeBlockNum(blockNum);
		return this.blockers.ContainsKey(blockNum);
	}
	public int TotalBlockerCount()
	{
		int num = 0;
		for (int i = 0; i < this.keys.Length; i++)
		{
			num += this.blockers[this.keys[i]][0];
		}
		return num;
	}
	private void ResetGoalUI()
	{
		for (int i = 0; i < this.objBlockers.Length; i++)
		{
			this.objBlockers[i].SetActive(false);
		}
	}
	private void ReArrangeGoalUI()
	{
		// Icons are centred on zero with a 3.34 step. For 3 goals the x positions are -3.34, 0 and
		// 3.34. The number of keys must not exceed objBlockers.Length.
		float num = -1.67f * (float)this.blockers.Count + 1.67f;
		Vector3 localPosition = new Vector3(num, 0f, 0f);
		for (int i = 0; i < this.keys.Length; i++)
		{
			this.objBlockers[i].SetActive(true);
			this.objBlockers[i].transform.localPosition = localPosition;
			localPosition.x += 3.34f;
			string[] sprite;
			// Positive keys take their sprites from BlockControl; zero and negative keys take them
			// from LayeredBlockControl.
			if (this.keys[i] > 0)
			{
				sprite = BlockControl.GetSprite(this.keys[i]);
			}
			else
			{
				sprite = LayeredBlockControl.GetSprite(this.keys[i]);
			}
			Debugger.Assert(sprite[0] != string.Empty, "BlockerMission.ReArrangeGoalUI- " + this.keys[i]);
			this.icons[i].spriteName = sprite[0];
			// An empty second sprite name hides the state overlay.
			if (sprite[1] != string.Empty)
			{
				this.states[i].gameObject.SetActive(true);
				this.states[i].spriteName = sprite[1];
			}
			else
			{
				this.states[i].gameObject.SetActive(false);
			}
			this.Set(this.texts[i], this.blockers[this.keys[i]][1], this.blockers[this.keys[i]][0]);
		}
	}
}
public class CakeManager : MonoBehaviour
{
	public bool isUFOchecked;
	public bool isCountOver;
	public int totalLife = 8;
	public int maxCountAtOnce = 2;
	/// <summary>
	/// Keep these values in step with the field initializers above.
	/// </summary>
	public void Reset()
	{
		this.totalLife = 8;
		this.maxCountAtOnce = 2;
		this.isUFOchecked = false;
		this.isCountOver = false;
	}
}
public abstract class ClearCondition
{
	public bool Completed
	{
		get;
		private set;
	}
	protected ClearCondition()
	{
	}
	/// <summary>
	/// Completed is only ever set to true here. IsClear does not set it.
	/// </summary>
	public void Complete()
	{
		this.Completed = true;
	}
	public abstract bool IsClear(ClearInfo clearInfo);
}
public class AccumulationBlock : ClearCondition
{
	public BlockControl.BLOCK_COLOR Color
	{
		get;
		private set;
	}
	public int Count
	{
		get;
		private set;
	}
	public AccumulationBlock(BlockControl.BLOCK_COLOR _color, int _count)
	{
		Debugger.Assert(true, "AccumulationBlock : color is null");
		this.Color = _color;
		this.Count = _count;
	}
	public override bool IsClear(ClearInfo clearInfo)
	{
		Debugger.Assert(clearInfo != null, "AccumulationBlock.IsClear : clearInfo is null");
		return clearInfo.GetTotalCrushBlock(this.Color) >= this.Count;
	}
	public override string ToString()
	{
		return string.Format("AccumulationBlock Color-{0} Count-{1}", this.Color, this.Count);
	}
}
public class CrushChainBlock : ClearCondition
{
	public BlockControl.BLOCK_COLOR Color
	{
		get;
		private set;
	}
	public int Count
	{
		get;
		private set;
	}
	public CrushChainBlock(BlockControl.BLOCK_COLOR _color, int _count)
	{
		Debugger.Assert(true, "CrushChainBlock : color is null");
		this.Color = _color;
		this.Count = _count;
	}
	public override bool IsClear(ClearInfo clearInfo)
	{
		Debugger.Assert(clearInfo != null, "CrushChainBlock.IsClear : clearInfo is null");
		// Only the most recent crush is checked, so the count must be reached in a single crush of
		// this colour.
		return clearInfo.LastCrushBlockColor == this.Color && clearInfo.LastCrushBlockCount >= this.Count;
	}
	public override string ToString()
	{
		return string.Format("CrushChainBlock Color-{0} Count-{1}", this.Color, this.Count);
	}
}
public class ClearScore : ClearCondition
{
	public int Score
	{
		get;
		private set;
	}
	public ClearScore(int _score)
	{
		this.Score = _score;
	}
	public override bool IsClear(ClearInfo clearInfo)
	{
		Debugger.Assert(clearInfo != null, "ClearScore.IsClear : clearInfo is null");
		return clearInfo.Score >= this.Score;
	}
	public override string ToString()
	{
		return string.Format("ClearScore Score-{0}", this.Score);
	}
}
public class ClearInfo
{
	private int totalCrushBlockRed;
	private int totalCrushBlockBlue;
	private int totalCrushBlockYellow;
	private int totalCrushBlockPurple;
	private int totalCrushBlockGreen;
	public int Score
	{
		get;
		private set;
	}
	public BlockControl.BLOCK_COLOR LastCrushBlockColor
	{
		get;
		private set;
	}
	public int LastCrushBlockCount
	{
		get;
		private set;
	}
	public void Reset()
	{
		this.Score = 0;
		this.LastCrushBlockColor = BlockControl.BLOCK_COLOR.NONE;
		this.LastCrushBlockCount = 0;
		this.totalCrushBlockRed = 0;
		this.totalCrushBlockBlue = 0;
		this.totalCrushBlockYellow = 0;
		this.totalCrushBlockPurple = 0;
		this.totalCrushBlockGreen = 0;
	}
	public void Update(int score, BlockControl.BLOCK_COLOR blockColor, int blockCount)
	{
		// Score replaces the stored value, while block counts add up per colour. NONE and any
		// colour not listed only update the last-crush fields.
		this.Score = score;
		this.LastCrushBlockColor = blockColor;
		this.LastCrushBlockCount = blockCount;
		switch (blockColor)
		{
		case BlockControl.BLOCK_COLOR.RED:
			this.totalCrushBlockRed += blockCount;
			break;
		case BlockControl.BLOCK_COLOR.BLUE:
			this.totalCrushBlockBlue += blockCount;
			break;
		case BlockControl.BLOCK_COLOR.YELLOW:
			this.totalCrushBlockYellow += blockCount;
			break;
		case BlockControl.BLOCK_COLOR.PURPLE:
			this.totalCrushBlockPurple += blockCount;
			break;
		case BlockControl.BLOCK_COLOR.GREEN:
			this.totalCrushBlockGreen += blockCount;
			break;
		}
	}
	public int GetTotalCrushBlock(BlockControl.BLOCK_COLOR blockColor)
	{
		switch (blockColor)
		{
		case BlockControl.BLOCK_COLOR.RED:
			return this.totalCrushBlockRed;
		case BlockControl.BLOCK_COLOR.BLUE:
			return this.totalCrushBlockBlue;
		case BlockControl.BLOCK_COLOR.YELLOW:
			return this.totalCrushBlockYellow;
		case BlockControl.BLOCK_COLOR.PURPLE:
			return this.totalCrushBlockPurple;
		case BlockControl.BLOCK_COLOR.GREEN:
			return this.totalCrushBlockGreen;
		// Colours without a counter, such as NONE, always report 0.
		default:
			return 0;
		}
	}
	public override string ToString()
	{
		return string.Format("Score : {0}, LastBlockColor : {1}, LastBlockCount : {2}, TotalBlock : R-{3} B-{4} Y-{5} P-{6} G-{7}", new object[]
		{
			this.Score,
			this.LastCrushBlockColor,
			this.LastCrushBlockCount,
			this.totalCrushBlockRed,
			this.totalCrushBlockBlue,
			this.totalCrushBlockYellow,
			this.totalCrushBlockPurple,
			this.totalCrushBlockGreen
		});
	}
}
public class CrushButtonParticleManager : MonoBehaviour
{
	public ParticleSystem[] particles;
	public void Play()
	{
		for (int i = 0; i < this.particles.Length; i++)
		{
			this.PlayParticle(this.particles[i]);
		}
	}
	public void Stop()
	{
		for (int i = 0; i < this.particles.Length; i++)
		{
			this.StopParticle(this.particles[i]);
		}
	}
	private void PlayParticle(ParticleSystem particle)
	{
		// Stop and Clear come before Play so the effect restarts from empty rather than adding to
		// particles already alive.
		particle.Stop();
		particle.Clear();
		particle.Play();
	}
	private void StopParticle(ParticleSystem particle)
	{
		particle.Stop();
	}
}
public class CustomLineVertex
{
	public Vector3 position = Vector3.zero;
	public float width = 1f;
	public float dist;
}
