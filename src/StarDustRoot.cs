/*
 * Manages a row of StarDust sprites, plus a larger stardust sprite and particles, for one owner
 * that has a life count. Init stores the life, the colour index and the colour name, then resets
 * everything through Set. RemoveStarDust decrements life and knocks off one small stardust.
 * AllRemoveStarDust decrements life, flies the large sprite to a target and returns the parent
 * object to the pool.
 */
using UnityEngine;
using BMCommon;

public class StarDustRoot : MonoBehaviour
{
	public StarDust[] starDusts;
	public ParticleSystem particleStarDust;
	public ParticleSystem particle;
	public tk2dSprite stardustParent;
	public Material[] particleStardustMat;
	/// <summary>
	/// Rest local position of stardustParent, which Set restores after an earlier flight moved it.
	/// </summary>
	Vector3 orgPos = new Vector3(0f,0.563f,-1f);
	int life;
	int color;
	string strColor;

	public void Init(int _life, int _color, string _strColor )
	{
		gameObject.SetActive (true);
		life = _life;
		color = _color;
		strColor = _strColor;
		Set ();
	}

	void Set()
	{
		// Only the first life - 1 stardusts are shown: with life 3, indices 0 and 1 are active and
		// index 2 is hidden.
		for (int i = 0, cnt = starDusts.Length; i < cnt; i++)
		{
			starDusts[i].Init ( (life -1 > i) );
		}

		// color indexes particleStardustMat and must be within its range.
		particleStarDust.GetComponent<Renderer> ().material = particleStardustMat [color];
		particleStarDust.gameObject.SetActive (false);

		stardustParent.gameObject.SetActive (false);
		stardustParent.transform.localPosition = orgPos;

		particle.gameObject.SetActive (false);

	}

	public void RemoveStarDust( bool isToRight )
	{
		// After the decrement, life - 1 is the highest shown index. Life 3 becomes 2 and animates
		// index 1, then 1 animates index 0; a further call reaches 0 and only logs an error.
		life--;

		if( life > 0 ) {			
			starDusts [life - 1].AnimationRemoveStarDust (isToRight);
		} else {
			Debug.LogError ("RemoveStarDust : " + life);
		}
	}

	public void AllRemoveStarDust( Vector3 targetPos, GameObject parent, float size)
	{
		PriveLio.Diagnostics.Debugger.Assert( true, "StarDustRoot.AllRemoveStarDust : targetPos is null" );
		PriveLio.Diagnostics.Debugger.Assert( parent != null, "StarDustRoot.AllRemoveStarDust : parent is null" );

		life--;

		stardustParent.gameObject.SetActive (true);
		stardustParent.spriteName = "ani_stardust_" + strColor + "1";

		Vector3 orgTransformPos = stardustParent.transform.position;
		targetPos.z = orgTransformPos.z;
		targetPos.y += size * 0.5f;
		targetPos.x -= 0.04f;

		// Dividing by the parent's x scale makes local scale times that scale equal 0.7; for
		// example, a parent scale of 2 gives a finalScale of 0.35.
		float finalScale = 0.7f / parent.transform.localScale.x;

		Holoville.HOTween.Sequence flightSeq = new Holoville.HOTween.Sequence(new Holoville.HOTween.SequenceParms().OnComplete( ()=> { 
			stardustParent.gameObject.SetActive ( false );
			BMPool.Abandon( parent );
		}));

		// The sprite dips 1.5 cells below its start over 0.4 s, flies to targetPos by 0.8 s while
		// shrinking to finalScale from 0.6 s, and pops until 1.1 s. With the 0.3 s pad, OnComplete
		// runs at 1.4 s.
		Vector3 handlePos = orgTransformPos;
		handlePos.y -= AccessOption.CELL_SCALE * 1.5f;

		Holoville.HOTween.TweenParms tParms = new Holoville.HOTween.TweenParms()
			.Prop( "position", handlePos ).Ease( Holoville.HOTween.EaseType.EaseOutSine );
		flightSeq.Insert (0f, Holoville.HOTween.HOTween.To( stardustParent.transform, 0.4f, tParms ));

		tParms = new Holoville.HOTween.TweenParms()
			.Prop( "position", targetPos).Ease( Holoville.HOTween.EaseType.EaseInOutQuad );
		flightSeq.Insert (0.4f, Holoville.HOTween.HOTween.To( stardustParent.transform, 0.4f, tParms));

		tParms = new Holoville.HOTween.TweenParms()
			.Prop( "localScale", Vector3.one * finalScale );
		flightSeq.Insert (0.6f, Holoville.HOTween.HOTween.To( stardustParent.transform, 0.2f, tParms ));

		tParms = new Holoville.HOTween.TweenParms()
			.Prop( "localScale", Vector3.one * 0.875f ).OnStart( ()=> {
				stardustParent.spriteName = "ani_stardust_" + strColor + "0";
			} );
		// Brief 0.875 pop at 0.8s, where the sprite switches to frame 0, then settles back to
		// finalScale with particles and sound.
		flightSeq.Insert (0.8f, Holoville.HOTween.HOTween.To( stardustParent.transform, 0.1f, tParms ));

		tParms = new Holoville.HOTween.TweenParms()
			.Prop( "localScale", Vector3.one * finalScale ).OnStart( ()=> {
				particle.gameObject.SetActive ( true );
				BMSoundHelper.Play ( "move_target_collect" );
			});
		flightSeq.Insert (0.9f, Holoville.HOTween.HOTween.To( stardustParent.transform, 0.2f, tParms ));

		flightSeq.Insert (0f, stardustParent.gameObject.Round ( 1, 0.8f ));

		flightSeq.AppendInterval ( 0.3f );
		flightSeq.Play ();

	}


}
