/*
 * Manages the bubble and cage pieces that sit on board cells, and keeps each live piece registered
 * at its cell in the static blocks grid. Init reads a byte type, then places and scales the piece
 * and gives it a starting hit count from lifes. MoveTo and MoveFrom update the grid entry at once
 * and then animate the transform with one of two movement coroutines. Crush lowers life; when a
 * bubble or cage reaches zero, it frees the cell and plays a fly-to-target sequence that ends by
 * returning the object to BMPool. Reset restores a pooled object's visuals, and enabling or
 * disabling it stops any running wiggle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PriveLio.Diagnostics;
using BMCommon;
using Holoville.HOTween;

public class LayeredBlockControl : BMRecycler
{
	public tk2dSprite 			image;
	public GameObject bubbleParticle;
	public GameObject achieveParticle;
	
	/// <summary>
	/// Grid of live pieces indexed [x, y]. Set, Init and the crush paths keep a piece's X and Y in
	/// step with the cell that refers to it, and -1 marks a piece that has left the grid.
	/// </summary>
	static public LayeredBlockControl[,] blocks = new LayeredBlockControl[AccessOption.CELL_X, AccessOption.CELL_Y];
	
	/// <summary>
	/// Starting hit count for each BLOCK_TYPE, indexed by its integer value: NONE 0, BUBBLE 1, CAGE
	/// 1, EMPTY 0. One Crush therefore finishes a bubble or a cage.
	/// </summary>
	static public int[] lifes = { 0,1,1,0 };	
		
	// LayeredBlock
    public enum BLOCK_TYPE{
		NONE,
		BUBBLE,
		CAGE,
		EMPTY,
    }
	
	private int    	blockNum;
	private BLOCK_TYPE blockType;
	int    life = 0;

	private int _x = -1;
    private int _y = -1;
    public int BlockNum { get { return blockNum; } }
    public BLOCK_TYPE BlockType { get { return blockType; } }
    public int Life { get { return life; } }
    public int X { get { return _x; } }
    public int Y { get { return _y; } }
	
	
	/// <summary>
	/// The running wiggle from AnimationNotMove, kept so that a new call or a pool enable/disable
	/// can kill it first.
	/// </summary>
	private Sequence notMoveSeq = null;
	
	//---------------------------------------------
	// Init + Method
	//---------------------------------------------
	void OnEnable()
	{
		// A reused pooled object can still hold an old sequence, and killing it stops a stale
		// wiggle from acting on the new piece.
		if (notMoveSeq != null)
		{
			HOTween.Kill(notMoveSeq);
			notMoveSeq = null;
		}
	}
	
	void OnDisable()
	{
		if (notMoveSeq != null)
		{
			HOTween.Kill(notMoveSeq);
			notMoveSeq = null;
		}	
	}
	
	public static bool HasOutRange(int x, int y)
	{
        return x < 0 || y < 0 || (AccessOption.CELL_X <= x) || (AccessOption.CELL_Y <= y);
	}
	
	public static LayeredBlockControl Get(int x,int y)
    {
        // Returns null both for coordinates off the board and for empty cells, so callers need
        // only one null check.
        if (HasOutRange(x, y))
            return null;

		if( blocks[x,y]==null )
			return null;
		
		return blocks[x,y];
	}
	
	public void Init(int x, int y, byte _blockNum)
	{
		// The byte is cast straight to BLOCK_TYPE, so 0 to 3 map to NONE, BUBBLE, CAGE and EMPTY
		// in declaration order.
		blockNum = _blockNum;
		
		_x = x;
		_y = y;
		// The piece registers in the grid before the type check, so even an EMPTY piece occupies
		// its cell.
		blocks[_x,_y] = this;
		blockType = (BLOCK_TYPE)blockNum;
		if(blockType == BLOCK_TYPE.EMPTY)
		{
			// EMPTY only hides the sprite, and its position, scale and life are left as they were.
			image.gameObject.SetActive(false);		
		}
		else
		{
			Vector3 pos = GetPos(x,y);	        
			transform.localPosition = pos;
		   
			// This is the same base scale that Reset applies, so a reused piece matches a fresh
			// one.
			transform.localScale = Vector3.one * (AccessOption.CELL_SCALE / 1.33f);
			
			image.transform.localScale = Vector3.one;
			image.transform.localPosition = new Vector3(0f, -0.1f, -3f);
		    life = lifes[(int)blockType];
		    SetSprite();
		}
    }

	public void SetSprite()
	{
		// The sprite name is the lower-case enum name, so CAGE gives "cage".
		image.spriteName = BlockType.ToString().ToLower();
	}
	
	private void Set(int nx, int ny)
    {
        // The old cell is cleared before the new one is written, so a piece is never listed in two
        // cells.
        Debugger.Assert(HasOutRange(nx, ny) == false, "LayeredBlock position out of range : "+nx+","+ny);
        // (name)blockmap[x,y] -> block_prefab
		if(nx != _x || ny != _y)
        {   
			blocks[_x, _y] = null;
            _x = nx;
            _y = ny;
        
			blocks[_x, _y] = this;
        }
    }

    public static Vector3 GetPos(float x, float y)
    {
        // Gives the cell position in local space, with x shifted by half a cell and y not shifted.
        // For example, cell (2, 3) with a CELL_SCALE of 1.2 gives (3.0, 3.6, 0).
        return new Vector3(x + 0.5f, y) * AccessOption.CELL_SCALE;
    }
	
	
	//---------------------------------------------
	// Crush
	//---------------------------------------------
	
	// do not reset blockMap in here because of logical 
	public override void Reset()
	{
		base.Reset();
		
		_x = -1;
		_y = -1;
		
		// Undoes what the crush sequences change: the hidden sprite, the shown particles, and the
		// image's scale and position.
		image.gameObject.SetActive(true);
		bubbleParticle.SetActive(false);
		achieveParticle.SetActive(false);
	   	
		image.transform.localScale = Vector3.one;
		image.transform.localPosition = new Vector3(0f, -0.1f, -3f);
	   	transform.localScale = Vector3.one * (AccessOption.CELL_SCALE / 1.33f);
	}
	
	
    public void Crush(GameObject target)
    {
		// A piece whose X or Y is -1 has left the grid and ignores further hits.
		if (HasOutRange(X, Y))
			return;

		Debugger.Assert(blocks[X, Y] == this);
		
		if(blockType == BLOCK_TYPE.EMPTY)
		{
			return;
		}

		// Type NONE has no branch below, so a hit on it only lowers life.
		life--;
		
		// Ratio of the target's y-scale to this piece's y-scale, which becomes the image's final
		// localScale in the crush sequence.
		float size = target.transform.localScale.y/transform.localScale.y;
				
		if(blockType == BLOCK_TYPE.BUBBLE)
		{
			if(life == 0)
			{
				TaskManager.StartCoroutine(CoCrushBubble(target.transform.position, size));
			}
			else 
			{	// no animation
			}
		}
		else if(blockType == BLOCK_TYPE.CAGE)
		{
			if(life == 0)
			{	
				TaskManager.StartCoroutine(CoCrushCage(target.transform.position, size));
			}
			else 
			{	// no animation
			}
		}
    }

    IEnumerator CoCrushBubble( Vector3 targetPos, float size)
    {
		Debugger.Assert(true, "LayeredBlockControl.CoCrushBubble : targetPos is null");

		// The cell is freed before any animation, so board logic can treat it as empty while the
		// piece is still flying.
		blocks[ X, Y ] = null;
		_x = -1;
		_y = -1;
		
		// Start and target get the same -1.5 z shift, so the tweens do not change the image's
		// depth relative to each other.
		targetPos.z -= 1.5f;
		
		var startPos = image.transform.position;
		startPos.z -= 1.5f;
		startPos.y += 0.02f;
		Sequence seq = new Sequence (new SequenceParms ()
			.OnComplete (delegate {
		        
				image.gameObject.SetActive(false);
				BMPool.Abandon(gameObject);
		    })
		);

		// The timeline runs as follows. From 0.02 s the image drops 1.5 cells with ease-in, and
		// from 0.42 s it bounces onto the target. After a further 0.5 s the sequence hides the
		// image and abandons the object to BMPool.
		var targetMiddlePos = startPos;
		targetMiddlePos.y -= AccessOption.CELL_SCALE * 1.5f;
		
		TweenParms parm = new TweenParms().Prop("position", targetMiddlePos).Ease(EaseType.EaseInQuad);
		seq.Insert(0.02f, HOTween.To (image.transform, 0.4f, parm));
		parm = new TweenParms().Prop("position", targetPos).Ease(EaseType.EaseOutBounce);
		seq.Insert(0.42f, HOTween.To (image.transform, 0.4f, parm));
		
		parm = new TweenParms().Prop("localScale", Vector3.one * size ).OnComplete( delegate {
	        achieveParticle.SetActive(true);
			BMSoundHelper.Play("move_target_collect", false, 1f);
		});
		// The scale change spans the full 0.8 s of both position tweens, and its end starts the
		// collect particle and sound.
		seq.Insert (0.02f, HOTween.To(image.transform, 0.8f, parm));

        seq.AppendInterval(0.5f);
		seq.Play ();
		
		// The bubble particle and pop sounds start 0.07 s after the sequence, separately from it.
		yield return new WaitForSeconds(0.07f);
		bubbleParticle.SetActive(true);
        // SFX
		BMSoundHelper.Play("bubble_sfx1", false, 1f);
        BMSoundHelper.Play("bubble_sfx2", false, 1f);

		yield return new WaitForSeconds(0.5f);
    }

    IEnumerator CoCrushCage(Vector3 targetPos, float size)
    {
		// Uses the same grid release and fly-to-target timeline as CoCrushBubble, without the
		// bubble particle and pop sounds.
		Debugger.Assert(true, "LayeredBlockControl.CoCrushCage : targetPos is null");

        blocks[ X, Y ] = null;
		_x = -1;
		_y = -1;
		
		targetPos.z -= 1.5f;
		
		var startPos = image.transform.position;
		startPos.z -= 1.5f;
		startPos.y += 0.02f;
		
        
		Sequence seq = new Sequence (new SequenceParms ()
			.OnComplete (delegate {
		        
				image.gameObject.SetActive(false);
				BMPool.Abandon(gameObject);
		    })
		);

		var targetMiddlePos = startPos;
		targetMiddlePos.y -= AccessOption.CELL_SCALE * 1.5f;
		
		TweenParms parm = new TweenParms().Prop("position", targetMiddlePos).Ease(EaseType.EaseInQuad).OnStart( delegate {
		});
		
		seq.Insert(0.02f, HOTween.To (image.transform, 0.4f, parm));
		parm = new TweenParms().Prop("position", targetPos).Ease(EaseType.EaseOutBounce);
		seq.Insert(0.42f, HOTween.To (image.transform, 0.4f, parm));
		
		parm = new TweenParms().Prop("localScale", Vector3.one * size ).OnComplete( delegate {
	        achieveParticle.SetActive(true);
            BMSoundHelper.Play("move_target_collect", false, 1f);
		});
		seq.Insert (0.02f, HOTween.To(image.transform, 0.8f, parm));
		
        seq.AppendInterval(0.5f);
		seq.Play ();

		yield return new WaitForSeconds(0.5f);
    }
	
	public void AnimationNotMove()
	{
		// Plays a short shake. The piece scales to 0.9 over 0.1 s, then four rotation steps of
		// -10, 20, -20 and 10 (which add up to zero) run back to back until 0.4 s. Rotation is
		// zeroed before and after so repeated calls do not build up a tilt, and the end also sets
		// localScale to one.
		if (notMoveSeq != null)
			HOTween.Kill(notMoveSeq);

		transform.localRotation = Quaternion.Euler(0, 0, 0);
		
		notMoveSeq = new Sequence (new SequenceParms ()
       		.OnComplete (delegate {
	        	transform.localScale = Vector3.one;
				transform.localRotation = Quaternion.Euler(0, 0, 0);
    		})
		);
		
		TweenParms parm = new TweenParms().Prop("localScale", new Vector3(0.9f, 0.9f, 1));
		notMoveSeq.Insert(0, HOTween.To(transform, 0.1f, parm));
		notMoveSeq.Insert(0.1f, gameObject.Rotate(-10, 0.05f));
		notMoveSeq.Insert(0.15f, gameObject.Rotate(20, 0.1f));
		notMoveSeq.Insert(0.25f, gameObject.Rotate(-20, 0.1f));
		notMoveSeq.Insert(0.35f, gameObject.Rotate(10, 0.05f));
		notMoveSeq.Play ();
	}

    public Point Point()
    {
        return new Point(X, Y);
    }

    //도달한 자리에서 블럭만 사라지게 하기. wide-bomb, oblique-bomb 등에서 사용됨
    public void LogicalCrushBlock()
    {
        // Unlike Crush, this ignores type and life and skips all animation: the cell is freed and
        // the object goes straight back to the pool.
        blocks[ X, Y ] = null;
        _x = -1;
        _y = -1;
		BMPool.Abandon(gameObject);
    }
	
	//---------------------------------------------
	// Move Method
	//---------------------------------------------
	public void MoveTo(int _x,int _y, float dur, bool isDrop = false)
    {
		// Here the parameters _x and _y hide the fields, and X and Y still read the old cell until
		// Set runs.
		Debugger.Assert(HasOutRange( _x, _y ) == false );
        Debug.Log("MoveTo X : " + X + ", Y : " + Y);

		// Both positions are taken before Set, because Set overwrites X and Y with the
		// destination.
		Vector3 fromPos = GetPos(X,Y);
		Vector3 toPos   = GetPos(_x,_y);
		
		// The grid updates at once, so game logic sees the piece at its new cell while it is still
		// travelling.
		Set(_x,_y);
		
		// Finishes any running tween on the transform and stops an earlier move first, so neither
		// fights the coroutine for the position.
		HOTween.Complete(transform);
		StopCoroutine("CoMoveBlocksByVel");
		StopCoroutine("CoMoveBlocksByTime");
		// The coroutines are started by name with a single object[] argument, because Unity can
		// only stop a coroutine by name if it was started by name.
		if(isDrop)
		{
			StartCoroutine("CoMoveBlocksByVel", new object[] { fromPos, toPos, dur });
		}
		else
		{
			StartCoroutine("CoMoveBlocksByTime", new object[] { fromPos, toPos, dur });
		}
    }
	
	public void MoveFrom(Vector3 from, float dur, bool isDrop = false)
	{
		// Keeps the grid cell as it is and animates from any local position to that cell, always
		// with the timed motion.
		Debugger.Assert(true, "LayeredBlockControl.MoveFrom : from is null");
		Debugger.Assert(HasOutRange( _x, _y ) == false );
		
		transform.localPosition = from;

		Vector3 to   = GetPos(X,Y);

		HOTween.Complete(transform);
		StopCoroutine("CoMoveBlocksByVel");
		StopCoroutine("CoMoveBlocksByTime");
		StartCoroutine("CoMoveBlocksByTime", new object[] { from, to, dur });
	}
	
			
	private IEnumerator CoMoveBlocksByVel(object[] param)
	{ // param = from, to, duration
		// Frame-based drop: velocity changes by a fixed 0.06 per frame rather than per second, so
		// its pace depends on frame rate.
		Debugger.Assert(param != null, "LayeredBlockControl.CoMoveBlocksByVel : param is null");
						
		Vector3 from 	= (Vector3)param[0];
		Vector3 to  	= (Vector3)param[1];
		
		Vector3 vel = Vector3.zero;
		Vector3 pos = transform.localPosition;
		
		Vector3 offset = to - from;
		offset.Normalize ();
		
	 	// The first phase hops up by a quarter of the sprite's rendered height above the start,
	 	// clamping at the peak.
	 	Vector3 jumpPos = from;
		jumpPos.y += image.GetComponent<Renderer>().bounds.size.y * 0.25f;
		while(transform.localPosition.y < jumpPos.y)
		{
			vel += Vector3.up * 0.06f;
			pos += vel;
			if((pos-jumpPos).y > 0)
				transform.localPosition = jumpPos;
			else
				transform.localPosition = pos;
			
			yield return null;
		}
		
		// The second phase keeps the upward velocity from the hop and accelerates toward the
		// destination, so the piece slows, turns and falls. It runs only while the destination is
		// below the piece; otherwise the final line snaps the piece there.
		pos = transform.localPosition;
		offset = to - pos;
		offset.Normalize ();
		while (to.y < transform.localPosition.y)
		{
			vel += offset * 0.06f;
			pos += vel;
			if((to-pos).y > 0)
				transform.localPosition = to;
			else
				transform.localPosition = pos;
			
			yield return null;
		}
		transform.localPosition = to;
	}
	
	private IEnumerator CoMoveBlocksByTime(object[] param)
	{ // param = from, to, duration
		// Uses constant acceleration from rest so the move covers its distance in dur seconds.
		// From distance = ACC × dur² / 2 it follows that ACC = 2 × distance / dur². For example, a
		// 2-unit move in 0.5 s gives ACC 16 and a final speed of 8.
		Debugger.Assert(param != null, "LayeredBlockControl.CoMoveBlocksByTime : param is null");
						
		Vector3 from 	= (Vector3)param[0];
		Vector3 to  	= (Vector3)param[1];
		float	dur     = (float)param[2];
		
		Vector3 vel = Vector3.zero;
		Vector3 pos = transform.localPosition;
		// elp starts at one frame's time, so the loop ends about a frame early and the final
		// assignment lands the piece exactly.
		float elp 	= Time.deltaTime;
		
		Vector3 offset = to - from;
		float distance = offset.magnitude;
		offset.Normalize ();
		
		float ACC = 2 * distance / (dur*dur);
		
		while(elp < dur)
		{
			vel += offset * (ACC * Time.deltaTime);
			pos += vel*Time.deltaTime;
			
			// Clamps to the end point once pos passes it on either axis, in the direction of the move.
			if((to-pos).x * offset.x < 0 || (to-pos).y * offset.y < 0)
				transform.localPosition = to;
			else
				transform.localPosition = pos;
			
			yield return null;
			elp += Time.deltaTime;
		}
		
		transform.localPosition = to;
	}
	
	//---------------------------------------------
	// Extern Method
	//---------------------------------------------	
	public static string[] GetSprite(int _blockNum)
	{
		// The number is negated before the cast, so -2 maps to CAGE and yields "cage", and the
		// second array entry is always empty.
		_blockNum *= -1; // just convert
		return new string[]
			{ ((BLOCK_TYPE)_blockNum).ToString().ToLower(), string.Empty };
	}
}
