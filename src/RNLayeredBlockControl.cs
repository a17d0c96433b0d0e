/*
 * Pooled overlay pieces, such as bubbles and cages, that sit on top of board cells. Init records
 * the cell in the static blocks grid, takes the piece's hit count from lifes, and flags the base
 * block at that cell as layered. Crush spends a hit and, at zero, clears that flag and starts a
 * coroutine that unregisters the piece, flies it to a target, then returns it to the pool.
 * Coordinates of -1 mark a piece with no cell, and the crush and logical removal paths clear the
 * grid slot before giving up the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using BMCommon;

public class RNLayeredBlockControl : BMRecycler
{
	
	/// ///////////////////////////////////////////////////
	/// Used datas
	/// ///////////////////////////////////////////////////
	public tk2dSprite image;
	public GameObject bubbleParticle;
    public GameObject achieveParticle;


	public enum BLOCK_TYPE
	{
		NONE = 0,
		BUBBLE = 1,
		CAGE = 2,
		EMPTY = 3
	}


	/// ///////////////////////////////////////////////////
	/// Static Attributes
	/// ///////////////////////////////////////////////////

	public static RNLayeredBlockControl[,] blocks = new RNLayeredBlockControl[RNAccessOption.CELL_X, RNAccessOption.CELL_Y];
	
	/// <summary>
	/// Hits per type, indexed by BLOCK_TYPE value: one each for BUBBLE and CAGE, so a single Crush
	/// removes either.
	/// </summary>
	public static int[] lifes = { 0, 1, 1, 0 };

	/// ///////////////////////////////////////////////////
	/// Attributes
	/// ///////////////////////////////////////////////////
	private int _x = -1;
	private int _y = -1;

	private int blockNum;
	private BLOCK_TYPE blockType;

	private int life;
	/// <summary>
	/// Current shake sequence, kept so that a new shake, an enable or a disable can kill it first.
	/// </summary>
	private Sequence notMoveSeq;


    #region Properties
    public int BlockNum { get { return blockNum; } }
	public BLOCK_TYPE BlockType { get { return blockType; } }
    public int Life { get { return life; } }
    public int X { get { return _x; } }
    public int Y { get { return _y; } }
    #endregion

    #region Unity Cycle Functions
    /// <summary>
    /// Killing here stops a recycled block from resuming a stale shake.
    /// </summary>
    private void OnEnable()
    {
        if (notMoveSeq != null)
        {
            HOTween.Kill(notMoveSeq);
            notMoveSeq = null;
        }
    }

    private void OnDisable()
    {
        if (notMoveSeq != null)
        {
            HOTween.Kill(notMoveSeq);
            notMoveSeq = null;
        }
    }
    #endregion
    #region Static Methods

    /// <summary>
    /// True when the cell lies outside the CELL_X by CELL_Y grid.
    /// </summary>
    public static bool HasOutRange(int x, int y)
	{
		return !(0 <= x && 0 <= y && RNAccessOption.CELL_X > x && RNAccessOption.CELL_Y > y);
	}

	public static RNLayeredBlockControl Get(int x, int y)
	{
		if( HasOutRange( x, y))
			return null;

		if(blocks[x,y] == null)
			return null;

        return blocks[x,y];
	}

	#endregion
	
	#region Methods

	/// <summary>
	/// blockNum is cast straight to BLOCK_TYPE, so 3 makes an EMPTY piece. That piece still
	/// occupies its grid slot but is hidden and skips position, scale and life setup.
	/// </summary>
	public void Init(int x, int y, byte _blockNum)
	{
        blockNum = _blockNum;
		_x = x;
		_y = y;

        Debugger.Assert(!HasOutRange(_x, _y), "LayeredBlock position out of range : " + _x + "," + _y);

        blocks[_x, _y] = this;

        blockType = (BLOCK_TYPE)blockNum;

        if (blockType == BLOCK_TYPE.EMPTY)
		{
			image.gameObject.SetActive(false);
		}
		else
		{
			transform.localPosition = GetPos(x,y);
	        transform.localScale = Vector3.one * (RNAccessOption.CELL_SCALE / 1.33f);
	        image.transform.localScale = Vector3.one;
	        image.transform.localPosition = new Vector3(0f, -0.1f, -3f);

			life = lifes[(int)blockType];

			SetSprite();
		}

        // The base block at this cell learns it is covered; Crush clears the flag again.
        if(RNBlockControl.blocks[x,y] != null)
            RNBlockControl.blocks[x,y].isLayered = true;
	}

	public void SetSprite()
	{
        // The sprite name is the lower-case type name, so CAGE uses cage.
        string spriteName = BlockType.ToString();

        image.spriteName = spriteName.ToLower();
	}

    /// <summary>
    /// Clears the old slot first, so the piece must already be registered at an in-range cell.
    /// </summary>
    private void Set(int nx, int ny)
    {
        Debugger.Assert(!HasOutRange(nx, ny), "LayeredBlock position out of range : " + nx + "," + ny);

        if (nx == _x && ny == _y)
            return; //같은 좌표

        blocks[_x,_y] = null;
        _x = nx;
        _y = ny;
        blocks[_x,_y] = this;
    }

	public static Vector3 GetPos(float x, float y)
	{
		// Offsets x by half a cell only; cell (2, 3) maps to (2.5, 3, 0) times CELL_SCALE.
		return new Vector3(x+0.5f, y) * RNAccessOption.CELL_SCALE;
	}

	/// <summary>
	/// Returns the piece to its pooled defaults and marks it cell-less; the grid and life are left
	/// as they are.
	/// </summary>
	public override void Reset()
	{
        base.Reset();
		_x = -1;
		_y = -1;
        image.gameObject.SetActive(true);
        bubbleParticle.SetActive(false);
        achieveParticle.SetActive(false);
        image.transform.localScale = Vector3.one;
        image.transform.localPosition = new Vector3(0f, -0.1f, -3f);
        transform.localScale = Vector3.one * (RNAccessOption.CELL_SCALE / 1.33f);
	}

	public void Crush(GameObject target)
	{
        // A piece already removed has -1 coordinates, so repeated hits during its exit animation
        // are ignored.
        if (HasOutRange(X, Y)) return;
        Debugger.Assert(blocks[X, Y] == this);

        if ( blockType == BLOCK_TYPE.EMPTY )
			return;

        life--;

        // The end scale is the target's y scale relative to this piece, so the shrink ends
        // matching the target. With no target, the piece heads toward the origin at scale 1.
        float tgScale;
		Vector3 tgPos;
		if (target != null)
        {
            tgScale = target.transform.localScale.y / transform.localScale.y;
            tgPos = target.transform.position;
        }
		else
        {
            tgScale = 1f;
            tgPos = new Vector3(0f, 0f, 0f);
        }
		
		if(blockType == BLOCK_TYPE.BUBBLE)
		{
			// Assumes a base block exists at this cell, since its flag is cleared without a null
			// check.
			if(life == 0)
            {
				RNBlockControl.blocks[_x,_y].isLayered = false;
				TaskManager.StartCoroutine(CoCrushBubble(tgPos, tgScale));
			}
		}
		else if(blockType == BLOCK_TYPE.CAGE)
		{
            if (life == 0)
            {
                RNBlockControl.blocks[_x, _y].isLayered = false;
                TaskManager.StartCoroutine(CoCrushCage(tgPos, tgScale));
            }
        }
	}


	/// <summary>
	/// Unregisters at once so the cell reads as free. Within one sequence it then lowers y by 1.5 ×
	/// CELL_SCALE over 0.02–0.42 s, moves to the target over 0.42–0.82 s, and shrinks to size over
	/// 0.02–0.82 s. The shrink's end fires the goal effects, and after a further 0.5 s the piece is
	/// hidden and pooled. The bubble particle and sounds start 0.07 s in.
	/// </summary>
	System.Collections.IEnumerator CoCrushBubble(Vector3 targetPos, float size)
	{
		Debugger.Assert(true, "RNLayeredBlockControl.CoCrushBubble : targetPos is null");

        blocks[X, Y] = null;
        _x = -1;
        _y = -1;

        targetPos.z -= 1.5f;
        Vector3 startPos = image.transform.position;
        startPos.z -= 1.5f;
        startPos.y += 0.02f;

        Sequence seq = new Sequence(
                         new SequenceParms().OnComplete(delegate ()
                                                        {
                                                            image.gameObject.SetActive(false);
                                                            BMPool.Abandon(gameObject);
                                                        }));

        // 위로 살짝 튀어나왔다가
        Vector3 targetMiddlePos = startPos;
        targetMiddlePos.y -= RNAccessOption.CELL_SCALE * 1.5f; 

        var parm = new TweenParms().Prop("position", targetMiddlePos)
                                            .Ease(EaseType.EaseOutSine);
        seq.Insert(0.02f, HOTween.To(image.transform, 0.4f, parm));

        // 한곳으로 모이고,
        parm = new TweenParms().Prop("position", targetPos)
                                            .Ease(EaseType.EaseInOutQuad);
        seq.Insert(0.42f, HOTween.To(image.transform, 0.4f, parm));

        // 줄어들도록 한다.
        parm = new TweenParms().Prop("localScale", Vector3.one * size)
                                        .OnComplete(delegate()
                                                   {
                                                       achieveParticle.SetActive(true);
                                                       Scene.SendMessage<RNPlaySceneHandler>("UpdateClearMissionUI");
                                                       BMSoundHelper.Play("goal_get");
                                                   });
        seq.Insert(0.02f, HOTween.To(image.transform, 0.8f, parm));
        seq.AppendInterval(0.5f);

        seq.Play();

        yield return new WaitForSeconds(0.07f);
        
        bubbleParticle.SetActive(true);
        BMSoundHelper.Play("bubble_sfx1");
        BMSoundHelper.Play("bubble_sfx2");

        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Same exit as the bubble, without the bubble particle and sounds; the coroutine only waits.
    /// </summary>
    System.Collections.IEnumerator CoCrushCage(Vector3 targetPos, float size)
    {
        Debugger.Assert(true, "RNLayeredBlockControl.CoCrushCage : targetPos is null");

        blocks[X, Y] = null;
        _x = -1;
        _y = -1;

        targetPos.z -= 1.5f;
        Vector3 startPos = image.transform.position;
        startPos.z -= 1.5f;
        startPos.y += 0.02f;

        Sequence seq = new Sequence(
                         new SequenceParms().OnComplete(delegate ()
                                                        {
                                                            image.gameObject.SetActive(false);
                                                            BMPool.Abandon(gameObject);
                                                        }));

        // 위로 살짝 튀어나왔다가
        Vector3 targetMiddlePos = startPos;
        targetMiddlePos.y -= RNAccessOption.CELL_SCALE * 1.5f;

        var parm = new TweenParms().Prop("position", targetMiddlePos)
                                            .Ease(EaseType.EaseOutSine)
                                            .OnStart(delegate()
                                                     {
                                                     });
        seq.Insert(0.02f, HOTween.To(image.transform, 0.4f, parm));

        // 한곳으로 모이고,
        parm = new TweenParms().Prop("position", targetPos)
                                            .Ease(EaseType.EaseInOutQuad);
        seq.Insert(0.42f, HOTween.To(image.transform, 0.4f, parm));

        // 줄어들도록 한다.
        parm = new TweenParms().Prop("localScale", Vector3.one * size)
                                        .OnComplete(delegate()
                                                   {
                                                       achieveParticle.SetActive(true);
                                                       Scene.SendMessage<RNPlaySceneHandler>("UpdateClearMissionUI");
                                                       BMSoundHelper.Play("goal_get");
                                                   });
        seq.Insert(0.02f, HOTween.To(image.transform, 0.8f, parm));

        seq.AppendInterval(0.5f);

        seq.Play();

        yield return new WaitForSeconds(0.5f);
    }




	/// <summary>
	/// Squeezes to 0.9 scale over 0.1 s, then rotates by -10, 20, -20 and 10, which sum to zero.
	/// Each insert time advances by the previous step's second argument, and completion restores
	/// scale 1 and zero rotation.
	/// </summary>
	public void AnimationNotMove()
	{
        if(notMoveSeq != null)
        {
            HOTween.Kill(notMoveSeq);
        }

        transform.localRotation = Quaternion.Euler(0, 0, 0);
        notMoveSeq = new Sequence(
                         new SequenceParms().OnComplete(delegate ()
                                                        {
                                                            transform.localScale = Vector3.one;
                                                            transform.localRotation = Quaternion.Euler(0, 0, 0);
                                                        }));

        // scale to small
        TweenParms parm = new TweenParms().Prop("localScale", new Vector3(0.9f, 0.9f, 1f));
        notMoveSeq.Insert(0f, HOTween.To(transform, 0.1f, parm));

        // rotate
        notMoveSeq.Insert(0.1f, gameObject.Rotate(-10.0f, 0.05f));
        notMoveSeq.Insert(0.15f, gameObject.Rotate(20.0f, 0.1f));
        notMoveSeq.Insert(0.25f, gameObject.Rotate(-20.0f, 0.1f));
		notMoveSeq.Insert(0.35f, gameObject.Rotate(10.0f, 0.05f));

        notMoveSeq.Play();
	}

	public Point Point()
	{
		return new Point(X, Y);
	}

	/// <summary>
	/// Removes the piece with no animation; unlike Crush, it leaves the base block's layered flag
	/// unchanged.
	/// </summary>
	public void LogicalCrushBlock()
	{
        blocks[X, Y] = null;
        _x = -1;
        _y = -1;

        BMPool.Abandon(gameObject);
    }

	/// <summary>
	/// Animates from from to the piece's own cell. HOTween.Complete first finishes any running
	/// tween on the transform so it cannot fight the coroutine.
	/// </summary>
	public void MoveFrom(Vector3 from, float dur, bool isDrop = false)
	{
		Debugger.Assert(true, "RNLayeredBlockControl.MoveFrom : from is null");
        Debugger.Assert(!HasOutRange(_x, _y));
        transform.localPosition = from;
		var to = GetPos(X, Y);

        HOTween.Complete(transform);
		
        // Started by name, so it can be stopped by that name.
        StartCoroutine("CoMoveBlocksByTime", new object[] { from, to, dur });
	}

	
	System.Collections.IEnumerator CoMoveBlocksByTime(object[] param)
	{
        Debugger.Assert(param != null, "RNLayeredBlockControl.CoMoveBlocksByTime : param is null");

        Vector3 from = (Vector3)param[0];
        Vector3 to = (Vector3)param[1];
        // param carries from, to and dur in that order, matching MoveFrom.
        float dur = (float)param[2];
		
		Vector3 vel = Vector3.zero;
		Vector3 pos = transform.localPosition;

		float elp = Time.deltaTime;

        Vector3 offset = to - from;
        float distance = offset.magnitude;
        offset.Normalize();

		// Accelerating from rest to cover distance d in dur needs a = 2d / dur²; d 2 over 0.5 s
		// gives 16.
		float ACC = 2f*distance/(dur*dur);

		while(elp < dur)
		{
			
			vel += offset * (ACC*Time.deltaTime);
			pos +=  vel*Time.deltaTime;

            Vector3 remain = to - pos;
            // For a move toward lower x and y, a positive remainder means the step passed the
            // target, so the piece is set on it.
            if (remain.x > 0 || remain.y > 0)
            {
                transform.localPosition = to;
            }
            else
                transform.localPosition = pos;
            
            yield return null;
			elp += Time.deltaTime;
		}		
		
		// Lands exactly on the target whatever the frame timing left over.
		transform.localPosition = to;
	}

	public static string[] GetSprite(int _blockNum)
	{
		// Negative block numbers name types here: -2 gives cage, with an empty second sprite.
		_blockNum *= -1;
        string[] ret = new string[2];
        ret[0] = ((BLOCK_TYPE)_blockNum).ToString().ToLower();
        ret[1] = string.Empty;

		return ret;
	}


    /// <summary>
    /// Flies the piece from startPos to target's cell and makes it a bubble there. First comes a
    /// 0.4 s move to a point half a unit left and down, then a 0.4 s flight that calls Init on
    /// arrival, then scaling to 0.3, to 1.25 and back to 1. This sequence is not held in
    /// notMoveSeq, so enabling or disabling does not kill it.
    /// </summary>
    public void ShootBubble(Vector3 startPos, RNBlockControl target, string sprite_Name)
    {
        Debugger.Assert(target != null, "RNLayeredBlockControl::ShootBubble target is null. ");

        Vector3 pos = GetPos(target.X, target.Y);

        gameObject.transform.localPosition = startPos;
        image.gameObject.SetActive(true);

        image.spriteName = sprite_Name;

        Sequence seq = new Sequence(new SequenceParms());

        // 위로 살짝 튀어나왔다가
        Vector3 targetMiddlePos = startPos;
        targetMiddlePos.y -= 0.5f;
        targetMiddlePos.x -= 0.5f;

        var parm = new TweenParms().Prop("localPosition", targetMiddlePos).
            Ease(EaseType.EaseOutSine);
        seq.Insert(0f, HOTween.To(gameObject.transform, 0.4f, parm));

        // 한곳으로 날라간다.
        parm = new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseInOutQuad).OnComplete(delegate()
        {
            Init(target.X, target.Y, (byte)BLOCK_TYPE.BUBBLE);
        });
        seq.Insert(0.4f, HOTween.To(gameObject.transform, 0.4f, parm));

        // 줄어들도록 한다.
        parm = new TweenParms().Prop("localScale", Vector3.one * 0.3f);
        seq.Insert(0.6f, HOTween.To(gameObject.transform, 0.2f, parm));

        // 조금 커진다.
        parm = new TweenParms().Prop("localScale", Vector3.one * 1.25f);
        seq.Insert(0.8f, HOTween.To(gameObject.transform, 0.1f, parm));

        // 제자리로
        parm = new TweenParms().Prop("localScale", Vector3.one);
        seq.Insert(0.9f, HOTween.To(gameObject.transform, 0.2f, parm));

        seq.Play();
    }
    #endregion
}
