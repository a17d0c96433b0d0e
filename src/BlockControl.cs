/*
 * Holds the state and visuals of one board piece. Init decodes a numeric block code into its kind,
 * colour, life and sprites, and registers the piece in the static blocks grid, which maps each
 * cell to the piece in it. MoveTo and MoveFrom move pieces and count them in a shared moving
 * counter until their motion coroutines land. Crash, AnimationBlocker and the other Animation
 * methods mostly detach the piece from the grid first, so its cell reads empty at once. They then
 * play a BlockCrash or GainedMission effect whose callback runs LogicalCrashBlock, which removes
 * the piece from the static special-piece lists and hands it back to BMPool. Reset and OnDisable
 * clear tweens, overlays and list membership.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using BMCommon;
using System.Linq;

public class BlockControl : BMRecycler
{
	/// <summary>
	/// Broad kind of a piece; Init derives it from the block code, e.g. 1–5 give BLOCK, 11–19
	/// PENGUIN, 21–28 ITEM, 55–56 COMBINATION.
	/// </summary>
	public enum BLOCK_TYPE
	{
		NONE, BLOCK, PENGUIN, ITEM, BLOCKER, COMBINATION
	}
	
	/// <summary>
	/// Values 1–5 are the colorType values used throughout, and NONE (0) means colourless. Sprite
	/// names use the lowercase name or its first letter, so RED gives "red" or "r".
	/// </summary>
	public enum BLOCK_COLOR
	{
		NONE, BLUE, RED, PURPLE, YELLOW, GREEN,
	}
	
	/// <summary>
	/// For codes 21–23 the value equals blockNum − 20, so 21 gives SHOOTINGSTAR_COL; codes 24–28
	/// all map to UFO and differ only in colour.
	/// </summary>
	public enum BLOCK_ITEM
	{
		NONE, SHOOTINGSTAR_COL, SHOOTINGSTAR_ROW, BIGBANG, UFO,
	}
	
	/// <summary>
	/// Values 1–4 equal blockNum − 30 for codes 31–34 and also index blockerLifes; the other
	/// blockers are chosen by explicit code ranges in Init and GetBlockBlocker.
	/// </summary>
	public enum BLOCK_BLOCKER
	{
		NONE					  = 0,
		ICECREAM				  = 1,
		ICECREAM2				  = 2,
		JOLLYFISH1				  = 3,
		JOLLYFISH2				  = 4,
		STARDUST				  = 5,
		MOVEBOMB				  = 6,
		SHININGCUBE				  = 7,
		AURORABOMB				  = 8,
		FROZENSTAR				  = 9,
	}
	
	/// <summary>
	/// MOON covers codes 55 and 56; its life of 1 or 2 decides which moon sprite shows.
	/// </summary>
	public enum BLOCK_COMBINATION
	{
		NONE, MOON
	}
	
	public tk2dSprite	blockImage;
	/// <summary>
	/// Animated image used in place of blockImage for the aurora bomb and for the moon stage clips;
	/// Reset hides it.
	/// </summary>
	public tk2dSpriteAnimator aniBlockImage;
	/// <summary>
	/// Selection overlay toggled by Select and scaled together with blockImage by the hint,
	/// colour-change and regeneration tweens.
	/// </summary>
	public tk2dSprite	selected;
	/// <summary>
	/// Shows "num" plus the penguin's coin count.
	/// </summary>
	public tk2dSprite	coinSprite;
	/// <summary>
	/// Overlay drawn over blockImage for coloured blocks and shining cubes, with names such as
	/// "star_r" or "shining_b"; SetStateSprite fills it.
	/// </summary>
	public tk2dSprite	stateSprite;
	public GameObject ufoLight;
	public GameObject bombFire; //폭탄상자 display
	public BlockShine shine;
	public StarDustRoot starDust;
	/// <summary>
	/// Bomb countdown label; SetLimit writes the current life into it.
	/// </summary>
	public tk2dTextMesh limit;
	
	/// <summary>
	/// Hint scale tweens on blockImage and selected, kept so that HintAnimation(false) can kill
	/// them.
	/// </summary>
	private Holoville.HOTween.Tweener hintTweener;
	private Holoville.HOTween.Tweener hintTweener2;
	private Holoville.HOTween.Tweener stardustIdleTweener; // stardust 블록 eye 애니메이션
	
	/// <summary>
	/// Indexed by colorType − 1 for move bombs, so RED (2) uses index 1; StopAnimationBomb applies
	/// the last entry.
	/// </summary>
	private UnityEngine.Color[] movebombTextColor = new UnityEngine.Color[]{  new UnityEngine.Color(26/255f, 112/255f, 208/255f),	// blue
																														new UnityEngine.Color(218/255f, 41/255f, 67/255f),	// red
																														new UnityEngine.Color(130/255f, 38/255f, 213/255f),	// purple
																														new UnityEngine.Color(255/255f, 108/255f, 0f),	// yellow
																														new UnityEngine.Color(10/255f, 140/255f, 34/255f), // green
																														new UnityEngine.Color(109/255f, 109/255f, 109/255f) };	// over 5 turn
	
	#region BlockControl static value
#region Const
	/// <summary>
	/// Indexed by blockNum − 21: codes 21–23 give the three item sprites and 24–28 the UFO in each
	/// colour, so 26 gives index 5, "sp_ufo_p".
	/// </summary>
	private static string[] blockItemSprites = new string[]
	{ 
		"shootingstar_col",
		"shootingstar_row",
		"bigbang",
		"sp_ufo_b",
		"sp_ufo_r",
		"sp_ufo_p",
		"sp_ufo_y",
		"sp_ufo_g"};
	/// <summary>
	/// Indexed by BLOCK_BLOCKER value for codes 31–34: code 34 (JOLLYFISH2, value 4) starts with
	/// life 2, and the other three start with 1.
	/// </summary>
	public static int[]	blockerLifes = new int[] { 0, 1, 1, 1, 2, 1, 1 };
#endregion
	/// <summary>
	/// Board grid shared by every piece, indexed [x, y]; a cell holds the piece on it or null. Each
	/// detach path nulls the cell and sets the piece's coordinates to -1 together.
	/// </summary>
	public static BlockControl[,]	blocks;
	
	/// <summary>
	/// Live pieces of each special kind. Init fills them (CoAnimationFrozenStar also adds frozen
	/// stars); the Remove methods, LogicalCrashBlock and Reset empty them. The static loops walk
	/// these lists to update all bombs at once.
	/// </summary>
	public static List<BlockControl> movebombs = new List<BlockControl>();
	public static List<BlockControl> shiningcubes = new List<BlockControl>();
	public static List<BlockControl> aurorabombs = new List<BlockControl>();
	public static List<BlockControl> frozenstars = new List<BlockControl>();
	
	/// <summary>
	/// Number of pieces whose move coroutine has not finished. MoveTo and MoveFrom raise it; it
	/// drops when CoMoveBlocksByTime or CoMoveBlocksByVel ends, or when a moving piece is disabled.
	/// IsAllBlockStable reads zero as "board settled".
	/// </summary>
	private static int movingBlockCnt = 0;
	
	/// <summary>
	/// The grid is sized once, when the class is first used, from AccessOption's cell counts, so
	/// every board shares that size.
	/// </summary>
	static BlockControl()
	{
		blocks = new BlockControl[AccessOption.CELL_X, AccessOption.CELL_Y];
	}
#endregion

#region BlockControl instance value
#region Member
	/// <summary>
	/// Grid coordinates, or -1 while the piece is off the board: not yet placed, detached for a
	/// crash animation, or reset.
	/// </summary>
	private int				_x = -1;
	private int				_y = -1;
	
	/// <summary>
	/// The code the piece was built from. The aurora change, shining cube recolour, jollyfish and
	/// stardust hits and moon steps rewrite it, so GetSprite(BlockNum) keeps matching the current
	/// look.
	/// </summary>
	private int				blockNum;
	private BLOCK_TYPE		blockType;
	private BLOCK_ITEM		blockItem;
	/// <summary>
	/// Colour 1–5 matching BLOCK_COLOR, or 0 for colourless pieces; Init clears it first, so only
	/// the coloured code ranges set it.
	/// </summary>
	private int				colorType;
	private int				coin;
	private BLOCK_BLOCKER	blockBlocker;
	private BLOCK_COMBINATION blockCombination;
	/// <summary>
	/// Remaining count, read per kind: blocker hits, the bomb countdown shown in limit, stardust
	/// layers or the moon stage.
	/// </summary>
	private int				life;
	/// <summary>
	/// Set for stardust and frozen stars and read by board logic through IsFixed.
	/// </summary>
	private bool			isFixed;
	/// <summary>
	/// Set for most blockers; cleared when an aurora bomb turns into a plain block.
	/// </summary>
	private bool			isClearNeighbor;
	/// <summary>
	/// True from MoveTo/MoveFrom until the move coroutine ends; OnDisable uses it to give back this
	/// piece's share of the counter.
	/// </summary>
	private bool			isMoving;
#endregion
#endregion

#region	static member
	public static bool IsAllBlockStable
	{
		get {
			return movingBlockCnt == 0;
		}
	}
#endregion
	
#region external property
	public int BlockNum {
		get {
			return this.blockNum;
		}
	}
	
	public BLOCK_TYPE BlockType {
		get {
			return this.blockType;
		}
	}

	public BLOCK_ITEM BlockItem {
		get {
			return this.blockItem;
		}
	}

	public int ColorType {
		get {
			return this.colorType;
		}
	}
	
	public int Coin {
		get {
			return this.coin;
		}
	}

	public BLOCK_BLOCKER BlockBlocker {
		get {
			return this.blockBlocker;
		}
	}

	public BLOCK_COMBINATION BlockCombination {
		get {
			return this.blockCombination;
		}
	}

	public int Life {
		get {
			return this.life;
		}
	}

	public bool IsFixed {
		get {
			return this.isFixed;
		}
	}
	
	public bool IsClearNeighbor {
		get {
			return this.isClearNeighbor;
		}
	}

	public int X {
		get {
			return _x;
		}
	}

	public int Y {
		get {
			return _y;
		}
	}
#endregion
	
#region Unity Callback
	/// <summary>
	/// The eye coroutine ends at once unless a stardust idle tween already exists; isMoving is
	/// cleared so a reused object does not count as mid-move.
	/// </summary>
	void OnEnable()
	{
		StartCoroutine("CoAnimationStarDustEye");
		isMoving = false;
	}
	
	/// <summary>
	/// Stops every tween and move coroutine this piece owns. A piece disabled mid-move has its
	/// count given back here, since the coroutine that would have done it is stopped; without this,
	/// IsAllBlockStable would stay false.
	/// </summary>
	void OnDisable()
	{
		// 오브젝트를 KILL해주는 Holveon.Tween 클래스의 목록 종류가 많아서 여기다 넣어두는것도 경계할 사항.
		if(bounceSeq != null)
		{
			Holoville.HOTween.HOTween.Kill(bounceSeq);
			bounceSeq = null;
		}
		if(regenerationSeq != null)
		{
			Holoville.HOTween.HOTween.Kill(regenerationSeq);
			regenerationSeq = null;
		}
		if(changeColorSeq != null)
		{
			Holoville.HOTween.HOTween.Kill(changeColorSeq);
			changeColorSeq = null;
		}
		if(penguinIdleSeq != null)
		{
			Holoville.HOTween.HOTween.Kill(penguinIdleSeq);
			penguinIdleSeq = null;
		}
		if(stardustIdleTweener != null)
		{
			stardustIdleTweener.Kill();
			stardustIdleTweener = null;
		}
		if(stardustNotMoveSeq != null)
		{
			Holoville.HOTween.HOTween.Kill(stardustNotMoveSeq);
			stardustNotMoveSeq = null;
		}
		if(bombIdleSeq != null)
		{
			Holoville.HOTween.HOTween.Kill(bombIdleSeq);
			bombIdleSeq = null;
		}
		if(blockImage != null)
		{
			Holoville.HOTween.HOTween.Kill(blockImage.transform);
		}
		
		// Coroutines started by name can only be stopped by name, which is why MoveTo and MoveFrom
		// start them with strings.
		StopCoroutine("CoMoveBlocksByTime");
		StopCoroutine("CoMoveBlocksByVel");
		StopCoroutine("CoAnimationStarDustEye");
		
		if(isMoving)
		{
			movingBlockCnt--;
			Debugger.Assert( movingBlockCnt >= 0, "BlockControl.OnDisable.MovingBlockCnt < 0"); // bug hunting
		}
	}
#endregion

#region	static function
	//참조가 가능한 영역인지 확인
	public static bool HasOutRange(int x, int y)
	{
		// Valid cells run from 0 to CELL_X − 1 and 0 to CELL_Y − 1; the off-board marker -1 counts
		// as out of range.
		return (x < 0 || y < 0 || x >= AccessOption.CELL_X || y >= AccessOption.CELL_Y);
	}

	/// <summary>
	/// Returns null both for off-board coordinates and for empty cells, so callers need only one
	/// null check.
	/// </summary>
	public static BlockControl Get(int x, int y)
	{
		if (HasOutRange(x, y)) return null;

		if (blocks[x, y] == null)
		{
			return null;
		}
		return blocks[x, y];
	}
#endregion
	
#region	define & variable for animation
	/// <summary>
	/// Handles kept so later calls, OnDisable and Reset can kill or complete a running sequence
	/// before a new one starts.
	/// </summary>
	private Holoville.HOTween.Sequence bounceSeq;
	private Holoville.HOTween.Sequence regenerationSeq;
	private Holoville.HOTween.Sequence changeColorSeq;	
	private Holoville.HOTween.Sequence penguinIdleSeq;
	private Holoville.HOTween.Sequence stardustNotMoveSeq;
	private Holoville.HOTween.Sequence bombIdleSeq;
	private Holoville.HOTween.Sequence bombDangerSeq;
#endregion
	
#region	util function
	/// <summary>
	/// Places the piece on (x, y) and decodes _blockNum into kind, colour, life and sprites. _life
	/// is used only for move and aurora bombs, whose countdown is not part of the code. An
	/// off-board cell logs and leaves the piece unchanged.
	/// </summary>
	public void Init(int x, int y, byte _blockNum, int _life = 0)
	{
		if (HasOutRange(x, y))
		{
			Debug.Log ("Init");
			return;
		}

		this.blockNum = _blockNum;
		this.SetColor(0);
		this.coin = 0;
		// A pooled object that was a blocker comes back as no blocker unless the code below says so.
		this.blockBlocker = BLOCK_BLOCKER.NONE;
		this.isFixed = false;
		this.isClearNeighbor = false;

		this._x = x;
		this._y = y;
		
		// Registers this piece in the grid at the caller's cell; any earlier occupant's entry is
		// replaced.
		blocks[this._x, this._y] = this;

		Vector3 pos = GetPos(x, y);

		this.transform.localPosition = pos;
		this.transform.localScale = (Vector3.one * (AccessOption.CELL_SCALE/1.33f)); // 기존 사이즈는 1.33으로 나눈 크기

		this.blockImage.transform.localScale = Vector3.one;
		this.blockImage.transform.localPosition = Vector3.zero;
		// Stops transform tweens left from a previous use, such as idle wobble or hint scaling,
		// before the kind-specific ones start.
		Holoville.HOTween.HOTween.Kill(this.blockImage.transform);
		
		this.limit.gameObject.SetActive (false);

		// Life starts at 0; only the branches below that need a count set it.
		life = 0;
		// For colour blocks the code is the colour, e.g. 3 gives PURPLE.
		if ( 1 <= blockNum && blockNum <= 5 )
		{
			this.blockType = BLOCK_TYPE.BLOCK;
			SetColor(blockNum);
		}
		else if ( 11 <= blockNum && blockNum <= 19 )
		{
			// The coin count is the last digit, e.g. 14 gives coin 4 and sprite "num4". The idle
			// squash starts after a random 0–3s delay, so penguins do not move in step.
			blockType = BLOCK_TYPE.PENGUIN;
			coin = blockNum % 10;
			coinSprite.gameObject.SetActive(true);
			coinSprite.spriteName = "num" + coin;
			Invoke("AnimationPenguinIdle", UnityEngine.Random.Range(0,3.0f));
		}
		else if ( 21 <= blockNum && blockNum <= 23 )
		{
			blockType = BLOCK_TYPE.ITEM;
			// e.g. 22 − 20 = 2 gives SHOOTINGSTAR_ROW.
			int _blockItem = blockNum - 20;
			this.blockItem = (BLOCK_ITEM)_blockItem;
		}
		else if ( 24 <= blockNum && blockNum <= 28 )
		{
			blockType = BLOCK_TYPE.ITEM;
			// The UFO colour is code − 23, so 24 gives BLUE and 28 gives GREEN.
			this.blockItem = BLOCK_ITEM.UFO;
			ufoLight.SetActive(true);
			SetColor(blockNum - 23);
		}
		else if ( 31 <= blockNum && blockNum <= 34 )
		{
			blockType = BLOCK_TYPE.BLOCKER;
			int _blockBlocker = blockNum - 30;
			// e.g. 33 gives value 3 (JOLLYFISH1) and life blockerLifes[3] = 1.
			this.blockBlocker = (BLOCK_BLOCKER)_blockBlocker;
			life = blockerLifes[_blockBlocker];
			isClearNeighbor = true;
		}
		else if ( 35 <= blockNum && blockNum <= 39 )
		{
			blockType = BLOCK_TYPE.BLOCKER;
			// Colourless stardust: life = code − 34, so codes 35 to 39 give 1 to 5 layers.
			this.blockBlocker = BLOCK_BLOCKER.STARDUST;
			life = blockNum - 34;
			isFixed = true;
			isClearNeighbor = true;
			
			AnimationStardustIdle();
		}
		else if ( 40 <= blockNum && blockNum <= 44 )
		{
			blockType = BLOCK_TYPE.BLOCKER;
			this.blockBlocker = BLOCK_BLOCKER.MOVEBOMB;
			// Move bomb colour is code − 39 (42 gives PURPLE), and its countdown comes from the
			// caller. The label is parented back to the piece because AnimationBombDanger moves it
			// under blockImage.
			this.life = _life;
			SetColor(blockNum - 39);
			
			limit.gameObject.SetActive(true);
			// ColorType − 1 picks the matching entry of movebombTextColor.
			limit.color = movebombTextColor[ColorType - 1];
			limit.gameObject.transform.parent = transform;

			SetLimit();
			// With isInit set, only the fire is hidden: no danger pulse or sound plays, even for a
			// countdown of 5 or less.
			SetBombStatus(true, false);

			movebombs.Add(this);

			Invoke("AnimationBombIdle", UnityEngine.Random.Range(0,3.0f));
		}
		else if ( 45 <= blockNum && blockNum <= 49 )
		{
			blockType = BLOCK_TYPE.BLOCKER;
			// Shining cube colour is code − 44; the cube always takes one hit.
			blockBlocker = BLOCK_BLOCKER.SHININGCUBE;
			life = 1;
			SetColor(blockNum - 44);
			shiningcubes.Add(this);
		}
		else if ( 50 <= blockNum && blockNum <= 54 )
		{
			blockType = BLOCK_TYPE.BLOCKER;
			// Coloured stardust 50–54 has a single layer, and its colour is code − 49.
			blockBlocker = BLOCK_BLOCKER.STARDUST;
			life = 1;
			isFixed = true;
			isClearNeighbor = true;
			SetColor(blockNum - 49);
		
			AnimationStardustIdle();
		}
		else if ( 55 <= blockNum && blockNum <= 56 )
		{
			blockType = BLOCK_TYPE.COMBINATION;
			blockCombination = BLOCK_COMBINATION.MOON;
			// Moon: 55 gives life 1 and 56 gives life 2.
			life = blockNum - 54;
		}
		else if ( blockNum == 57)
		{
			blockType = BLOCK_TYPE.BLOCKER;
			// The aurora bomb is drawn through aniBlockImage's "aurora" clip with blockImage
			// hidden; its countdown comes from _life.
			blockBlocker = BLOCK_BLOCKER.AURORABOMB;
			this.life = _life;
			
			limit.gameObject.SetActive(true);
			limit.color = new UnityEngine.Color(49.0f/255.0f, 50.0f/255.0f, 50.0f/255.0f);
			
			SetBombStatus(true, true);

			aurorabombs.Add(this);

			//Animation 적용
			aniBlockImage.Play ("aurora");
			aniBlockImage.gameObject.SetActive(true);
			blockImage.gameObject.SetActive(false);
			
			isClearNeighbor = true;
			Invoke("AnimationBombIdle", UnityEngine.Random.Range(0,3.0f));
			limit.gameObject.transform.parent = transform;

			SetLimit();
		}
		else if(blockNum == 58)
		{
			blockType = BLOCK_TYPE.BLOCKER;
			// Frozen star: colourless, fixed, one hit.
			blockBlocker = BLOCK_BLOCKER.FROZENSTAR;
			
			life = 1;
			isFixed = true;
		
			frozenstars.Add (this);
			isClearNeighbor = true;
		}
		else {
			// Codes outside every range (0, 6–10, 20, 29, 30 and above 58) end as NONE, and
			// SetSprite then uses the sprite name "none".
			Debug.Log ("blockNum : " + blockNum);
			blockType = BLOCK_TYPE.NONE;
			Debug.LogError ("BLOCK_TYPE.NONE");
		}
		
		SetSprite();
	}
	
	/// <summary>
	/// Only stores the colour; SetSprite or an animation callback must run for the change to show.
	/// </summary>
	public void SetColor(int color)
	{
		colorType = color;
	}
	
	/// <summary>
	/// Rebuilds blockImage and the overlay from kind, blocker, colour and life. Init calls it, and
	/// so do animation callbacks after a change. Stardust hands its look to starDust.Init and
	/// returns early.
	/// </summary>
	public void SetSprite()
	{
		string sprite = string.Empty;
		if( this.blockType == BLOCK_TYPE.BLOCK )
		{
			SetStateSprite(false, BLOCK_ITEM.NONE);
		}
		else if ( BlockType == BLOCK_TYPE.ITEM )
		{
			// e.g. code 25 gives index 4, "sp_ufo_r".
			sprite = blockItemSprites[blockNum - 21];
			stateSprite.gameObject.SetActive(false);
			blockImage.spriteName = sprite.ToLower();
		}
		else if ( BlockType == BLOCK_TYPE.BLOCKER )
		{
			sprite = blockBlocker.ToString();
			stateSprite.gameObject.SetActive(false);
			if (blockBlocker == BLOCK_BLOCKER.MOVEBOMB)
			{
				// ColorType 2 gives "red", so the sprite is "movebomb_r".
				string color = ((BLOCK_COLOR)ColorType).ToString().ToLower();
				blockImage.spriteName = "movebomb_" + color[0];
			}
			else if (blockBlocker == BLOCK_BLOCKER.SHININGCUBE)
			{
				SetStateSprite(false, BLOCK_ITEM.NONE);
			}
			else if ( blockBlocker == BLOCK_BLOCKER.STARDUST )
			{
				string strColor;
				// Colourless stardust uses the plain "stardust" sprite but passes "white" to
				// starDust.
				if(ColorType == 0){
					strColor = "white";
					blockImage.spriteName = sprite.ToLower();
				} else {
					strColor = ((BLOCK_COLOR)ColorType).ToString().ToLower();
					blockImage.spriteName = "stardust_" + strColor;
				}
				starDust.Init(life, ColorType, strColor);
				return;
			}
			else if(blockBlocker == BLOCK_BLOCKER.AURORABOMB)
			{
				blockImage.spriteName = "aurora_00";
			}
			else if(blockBlocker == BLOCK_BLOCKER.FROZENSTAR)
			{
				blockImage.spriteName = "ice_00";
			}
			else
			{
				blockImage.spriteName = sprite.ToLower();
			}
		}
		else if ( BlockType == BLOCK_TYPE.COMBINATION )
		{
			if ( blockCombination == BLOCK_COMBINATION.MOON )
			{
				// Life 1 gives "moon5"; 2, or any other value, gives "moon1".
				if( life == 1 )
				{
					sprite = "moon5";
				}
				else
				{
					sprite = "moon1";
				}
				
				stateSprite.gameObject.SetActive(false);
				blockImage.spriteName = sprite;
			}
		}
		else
		{
			// Penguins and NONE use the lowercased type name, "penguin" or "none".
			sprite = BlockType.ToString();
			stateSprite.gameObject.SetActive(false);
			blockImage.spriteName = sprite.ToLower();
		}
	}
	
	/// <summary>
	/// Returns a base sprite and an overlay (empty when there is none) for a code, without needing
	/// an instance; AnimationBlocker passes them to GainedMission so the flying copy looks like the
	/// piece. E.g. 3 gives "purple" and "star_p", and 47 gives "purple" and "shining_p".
	/// </summary>
	public static string[] GetSprite(int blockNum)
	{
		BLOCK_TYPE blockType = GetBlockType(blockNum);
		string[] sprite = new string[2]{ string.Empty, string.Empty };
		if( blockType == BLOCK_TYPE.BLOCK )
		{
			// For codes 1–5 the code itself is the BLOCK_COLOR value.
			string color = ((BLOCK_COLOR)blockNum).ToString().ToLower();
			sprite[0] = color;
			sprite[1] = "star_" + color[0];
		}
		else if ( blockType == BLOCK_TYPE.PENGUIN )
		{
			sprite[0] = "penguin";
			sprite[1] = string.Empty;
		}
		else if ( blockType == BLOCK_TYPE.ITEM )
		{
			sprite[0] = blockItemSprites[blockNum - 21];
			sprite[1] = string.Empty;
		}
		else if ( blockType == BLOCK_TYPE.BLOCKER )
		{
			BLOCK_BLOCKER blockBlocker = GetBlockBlocker(blockNum);
			if ( blockBlocker == BLOCK_BLOCKER.MOVEBOMB )
			{
				string color = ((BLOCK_COLOR)(blockNum - 39)).ToString().ToLower();
				sprite[0] = "movebomb_" + color[0];
				sprite[1] = string.Empty;
			}
			else if ( blockBlocker == BLOCK_BLOCKER.SHININGCUBE )
			{
				string color = ((BLOCK_COLOR)(blockNum - 44)).ToString().ToLower();
				sprite[0] = color;
				sprite[1] = "shining_" + color[0];
			}
			else if ( 50 <= blockNum && blockNum <= 54 )
			{
				sprite[0] = "stardust_color";
				sprite[1] = string.Empty;
			}
			else if(blockBlocker == BLOCK_BLOCKER.AURORABOMB)
			{
				sprite[0] = "aurora_00";
				sprite[1] = string.Empty;
			}
			else if(blockBlocker == BLOCK_BLOCKER.FROZENSTAR)
			{
				sprite[0] = "ice_00";
				sprite[1] = string.Empty;
			}
			else
			{
				sprite[0] = blockBlocker.ToString().ToLower();
				sprite[1] = string.Empty;
			}
		}
		else if ( blockType == BLOCK_TYPE.COMBINATION )
		{
			BLOCK_COMBINATION blockCombination = GetBlockCombination(blockNum);
			if ( blockCombination == BLOCK_COMBINATION.MOON )
			{
				// Both moon codes use the full-moon image.
				sprite[0] = "moon9";
				sprite[1] = string.Empty;
			}
		}
		return sprite;
	}
	/// <summary>
	/// Shows a grey version for one second; after that, Invoke runs SetSprite to restore the normal
	/// look.
	/// </summary>
	public void SetGraySprite()
	{
		// MoveBomb 은 그레이 처리 하지 않음
		if(BlockBlocker == BLOCK_BLOCKER.MOVEBOMB)
			return;
		
		blockImage.spriteName = "gray";
		stateSprite.gameObject.SetActive(true);
		if ( BlockType == BLOCK_TYPE.BLOCKER
			&& BlockBlocker == BLOCK_BLOCKER.SHININGCUBE )
		{
			stateSprite.spriteName = "shining_gr";
		}
		else
		{
			string color = ((BLOCK_COLOR)ColorType).ToString().ToLower();
			stateSprite.spriteName = "star_gr_" + color[0];
		}
		Invoke("SetSprite", 1.0f);
	}
	/// <summary>
	/// Picks an overlay stem ("star", "shootingstar", the lowercased item name or "shining"),
	/// appends "_" and the colour's first letter, and sets blockImage to the colour name. Other
	/// kinds leave the stem empty and change nothing. E.g. a plain block of colour 4 gets "star_y"
	/// over "yellow".
	/// </summary>
	public void SetStateSprite(bool isItem, BLOCK_ITEM _blockItem)
	{
		string sprite = string.Empty;
		if( this.blockType == BLOCK_TYPE.BLOCK )
		{
			if( isItem == true )
			{
				if( _blockItem == BLOCK_ITEM.SHOOTINGSTAR_COL || _blockItem == BLOCK_ITEM.SHOOTINGSTAR_ROW)
				{
					sprite = "shootingstar";
				}
				else
				{
					sprite = _blockItem.ToString().ToLower();
				}
			}
			else
			{
				sprite = "star";
			}
		}
		else if ( BlockType == BLOCK_TYPE.BLOCKER
				 && blockBlocker == BLOCK_BLOCKER.SHININGCUBE )
		{
			sprite = "shining";
		}
		
		if( sprite != string.Empty )
		{
			stateSprite.gameObject.SetActive(true);
			string color = ((BLOCK_COLOR)ColorType).ToString().ToLower();
			sprite += "_" + color[0];
			stateSprite.spriteName = sprite;
			blockImage.spriteName = color;
		}
	}
	
	/// <summary>
	/// Writes life to the bomb label; Commit pushes the new text into the mesh.
	/// </summary>
	public void SetLimit()
	{ 
		Debug.Log ("---- jdoe : life is.. : " + life.ToString());
		limit.text = life.ToString();
		limit.Commit();
	}
	
	/// <summary>
	/// Convert.ToInt32 throws on non-numeric text; a null string converts to 0, which maps to NONE.
	/// </summary>
	public static BLOCK_BLOCKER GetBlockBlocker(string _strBlockNum)
	{
		int _blockNum = System.Convert.ToInt32(_strBlockNum);
		return GetBlockBlocker(_blockNum);
	}
	
	/// <summary>
	/// Explicit code-to-blocker map that matches Init's branches; any other code gives NONE.
	/// </summary>
	public static BLOCK_BLOCKER GetBlockBlocker(int _blockNum)
	{
		BLOCK_BLOCKER blockBlocker = BLOCK_BLOCKER.NONE;
		if ( _blockNum == 31 )
		{
			blockBlocker = BLOCK_BLOCKER.ICECREAM;
		}
		else if ( _blockNum == 32 )
		{
			blockBlocker = BLOCK_BLOCKER.ICECREAM2;
		}
		else if ( _blockNum == 33 )
		{
			blockBlocker = BLOCK_BLOCKER.JOLLYFISH1;
		}
		else if ( _blockNum == 34 )
		{
			blockBlocker = BLOCK_BLOCKER.JOLLYFISH2;
		}
		else if ( 35 <= _blockNum && _blockNum <= 39 )
		{
			blockBlocker = BLOCK_BLOCKER.STARDUST;
		}
		else if ( 40 <= _blockNum && _blockNum <= 44 )
		{
			blockBlocker = BLOCK_BLOCKER.MOVEBOMB;
		}
		else if ( 45 <= _blockNum && _blockNum <= 49 )
		{
			blockBlocker = BLOCK_BLOCKER.SHININGCUBE;
		}
		else if ( 50 <= _blockNum && _blockNum <= 54 )
		{
			blockBlocker = BLOCK_BLOCKER.STARDUST;
		}
		else if (_blockNum == 57)
		{
			blockBlocker = BLOCK_BLOCKER.AURORABOMB;
		}
		else if (_blockNum == 58)
		{
			blockBlocker = BLOCK_BLOCKER.FROZENSTAR;
		}		
		return blockBlocker;
	}
	
	public static BLOCK_TYPE GetBlockType(string _strBlockNum)
	{
		int _blockNum = System.Convert.ToInt32(_strBlockNum);
		return GetBlockType(_blockNum);
	}
	
	/// <summary>
	/// Same ranges as Init, but 21–28 and 31–54 are checked as whole ranges; gaps such as 6–10, 20,
	/// 29 and 30 give NONE.
	/// </summary>
	public static BLOCK_TYPE GetBlockType(int _blockNum)
	{
		BLOCK_TYPE blockType = BLOCK_TYPE.NONE;
		if ( 1 <= _blockNum && _blockNum <= 5 )
		{
			blockType = BLOCK_TYPE.BLOCK;
		}
		else if ( 11 <= _blockNum && _blockNum <= 19 )
		{
			blockType = BLOCK_TYPE.PENGUIN;
		}
		else if ( 21 <= _blockNum && _blockNum <= 28 )
		{
			blockType = BLOCK_TYPE.ITEM;
		}
		else if ( 31 <= _blockNum && _blockNum <= 54 )
		{
			blockType = BLOCK_TYPE.BLOCKER;
		}
		else if ( 55 <= _blockNum && _blockNum <= 56 )
		{
			blockType = BLOCK_TYPE.COMBINATION;
		}
		else if(57 <= _blockNum && _blockNum <=58)
		{
			blockType = BLOCK_TYPE.BLOCKER;
		}
		return blockType;
	}
	public static BLOCK_COMBINATION GetBlockCombination(string _strBlockNum)
	{
		int _blockNum = System.Convert.ToInt32(_strBlockNum);
		return GetBlockCombination(_blockNum);
	}
	
	public static BLOCK_COMBINATION GetBlockCombination(int _blockNum)
	{
		BLOCK_COMBINATION blockCombination = BLOCK_COMBINATION.NONE;
		if ( 55 <= _blockNum && _blockNum <= 56 )
		{
			blockCombination = BLOCK_COMBINATION.MOON;
		}
		return blockCombination;
	}
	
	/// <summary>
	/// Local position of a cell: the column is shifted half a cell and the result is scaled by
	/// CELL_SCALE, e.g. (2, 3) gives (2.5, 3) × CELL_SCALE.
	/// </summary>
	public static Vector3 GetPos(float x, float y)
	{
		return new Vector3(x + 0.5f, y) * AccessOption.CELL_SCALE;
	}
	
	/// <summary>
	/// Moves this piece's grid entry to (nx, ny) and clears the old cell. The piece must sit on a
	/// valid cell, because _x and _y index the grid directly; the same cell changes nothing.
	/// </summary>
	private void Set(int nx, int ny)
	{
		Debugger.Assert(!HasOutRange(nx, ny), "Block position out of range : " + nx + "," + ny);
		if (nx != _x || ny != _y)
		{
			blocks[_x, _y] = null;
			_x = nx;
			_y = ny;
			blocks[_x, _y] = this;
		}
	}
	
	/// <summary>
	/// Takes the piece off the board at once, then plays a cloud effect whose callback hands it
	/// back to the pool. Off-board pieces are ignored, so a second call does nothing.
	/// </summary>
	public void GetCoin()
	{
		if (HasOutRange(X, Y)) return;
		Debugger.Assert(blocks[X, Y] == this);
		
		blocks[X, Y] = null;
		_x = -1;
		_y = -1;
		GetComponent<Collider>().enabled = false;
		if (selected.gameObject.activeSelf)
			Select(false);
		
		blockImage.gameObject.SetActive(false);
		// The effect is parented next to the piece and starts at its local position.
		BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
		blockCrash.Init(transform.localPosition);
		coinSprite.gameObject.SetActive(false);
		blockCrash.PlayCloud(() => { LogicalCrashBlock(); });
	}
	
	public void AnimationShootingStar(bool isBig, bool isCross, bool isMinAniTime)
	{
		if (HasOutRange(X, Y)) return;
		Debugger.Assert(blocks[X, Y] == this);
		
		float aniTime = isMinAniTime ? 0.05f : 0.1f;
		blockImage.gameObject.SetActive(false);
		BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
		blockCrash.Init(transform.localPosition);
		
		if (BlockType == BLOCK_TYPE.ITEM
			&& (BlockItem == BLOCK_ITEM.SHOOTINGSTAR_COL || BlockItem == BLOCK_ITEM.SHOOTINGSTAR_ROW))
		{
			BlockCrash.SHOOTINGSTAR_TYPE shootingStarType;
			// CROSS overrides the item's own direction; AnimationBigShootingStar uses it with the
			// big variant.
			if (isCross)
				shootingStarType = BlockCrash.SHOOTINGSTAR_TYPE.CROSS;
			else if (blockItem == BLOCK_ITEM.SHOOTINGSTAR_ROW)
				shootingStarType = BlockCrash.SHOOTINGSTAR_TYPE.ROW;
			else
				shootingStarType = BlockCrash.SHOOTINGSTAR_TYPE.COL;
			
			// Point() is read here, before the coordinates are reset below, so the rocket gets the
			// real cell.
			blockCrash.PlayBlockRocket(isBig, shootingStarType, aniTime, this.Point(), () => { LogicalCrashBlock(); });
		}
		else
		{
			blockCrash.PlayShootingStar(() => { LogicalCrashBlock(); });
		}
		
		// Detaching comes after the effect starts, so the rocket call above can still read X and
		// Y.
		blocks[X, Y] = null;
		_x = -1;
		_y = -1;
		GetComponent<Collider>().enabled = false;
		if (selected.gameObject.activeSelf)
			Select(false);
	}
	
	public void AnimationBigShootingStar()
	{
		AnimationShootingStar(true, true, false);
	}
	
	/// <summary>
	/// Same detach-then-cloud sequence as GetCoin, but the coin sprite is left alone.
	/// </summary>
	public void AnimationItem()
	{
		if (HasOutRange(X, Y)) return;
		Debugger.Assert(blocks[X, Y] == this);
		
		blocks[X, Y] = null;
		_x = -1;
		_y = -1;
		GetComponent<Collider>().enabled = false;
		if (selected.gameObject.activeSelf)
			Select(false);
		
		blockImage.gameObject.SetActive(false);
		BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
		blockCrash.Init(transform.localPosition);
		blockCrash.PlayCloud(() => { LogicalCrashBlock(); });
	}
	
	/// <summary>
	/// Drops the piece from the move-bomb list so the static bomb loops skip it, and zeroes its
	/// countdown.
	/// </summary>
	public void RemoveMoveBomb(bool isPlaySound)
	{
		if (movebombs.Contains(this))
			movebombs.Remove(this);
		life = 0;
	}
	
	public void RemoveAurora(bool isPlaySound)
	{
		if (aurorabombs.Contains(this))
			aurorabombs.Remove(this);
		life = 0;
	}
	
	/// <summary>
	/// Unlike the bomb removals, this leaves life unchanged.
	/// </summary>
	public void RemoveShiningCube(bool isPlaySound)
	{
		if (shiningcubes.Contains(this))
			shiningcubes.Remove(this);
	}
	
	/// <summary>
	/// The sound plays only if the star was still registered, so repeat calls stay silent.
	/// </summary>
	public void RemoveFrozenStar(bool isPlaySound)
	{
		if (frozenstars.Contains(this))
		{
			frozenstars.Remove(this);
			if (isPlaySound)
				BMSoundHelper.Play("ice_breaking", false, 1f);
		}
		life = 0;
	}
	
	/// <summary>
	/// Counts a bomb down by one, never below zero, then refreshes its danger state and label;
	/// going from 6 to 5 is the first step that starts the danger pulse.
	/// </summary>
	public void ReduceLife(bool isAurora)
	{
		life = Mathf.Max(life - 1, 0);
		SetBombStatus(false, isAurora);
		SetLimit();
	}
	
	/// <summary>
	/// isInit only hides the fire. Otherwise, 5 or fewer turns left plays the danger sequence,
	/// which shows the fire when it ends; more than 5 plays the ticking sound with the fire hidden.
	/// </summary>
	private void SetBombStatus(bool isInit, bool isAurora)
	{
		if (isInit)
		{
			bombFire.SetActive(false);
		}
		else if (life <= 5)
		{
			AnimationBombDanger(isAurora);
		}
		else
		{
			BMSoundHelper.Play("bomb_ticking", false, 1f);
			bombFire.SetActive(false);
		}
	}
	
	/// <summary>
	/// Swell, shake, then the blast effect and callback. It runs as a coroutine on this piece, so
	/// deactivating its GameObject stops it.
	/// </summary>
	public void AnimationExplosion(Action callback)
	{
		StartCoroutine(CoAnimationExplosion(callback));
	}
	
	private IEnumerator CoAnimationExplosion(Action callback)
	{
		// The idle wobble is killed first so its rotation does not fight the shake below.
		if (bombIdleSeq != null)
			Holoville.HOTween.HOTween.Kill(bombIdleSeq);
		
		Vector3 pos = transform.localPosition;
		// Shifts the bomb 2 units along −z for the rest of the explosion.
		pos.z -= 2f;
		transform.localPosition = pos;
		
		Holoville.HOTween.TweenParms tweenParam = new Holoville.HOTween.TweenParms()
			.Prop("localScale", Vector3.one * 1.3f)
			.Ease(Holoville.HOTween.EaseType.EaseInOutBack);
		Holoville.HOTween.HOTween.To(transform, 0.5f, tweenParam);
		// Waits for the 0.5s swell to finish before the shake starts.
		yield return new WaitForSeconds(0.5f);
		
		transform.localRotation = Quaternion.Euler(0f, 0f, -10f);
		// The shake starts from −10° and loops the two rotations 6 times. The completion handler
		// plays the blast, resets rotation and runs callback if it is not null.
		bombIdleSeq = new Holoville.HOTween.Sequence(
			new Holoville.HOTween.SequenceParms()
				.Loops(6)
				.OnComplete(() =>
			{
				BMSoundHelper.Play("bomb_explode", false, 1f);
				bombFire.SetActive(false);
				BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
				blockCrash.Init(transform.localPosition);
				blockCrash.PlayBombExplosion();
				transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
				if (callback != null)
					callback();
			}));
		bombIdleSeq.Insert(0f, gameObject.Rotate(20f, 0.1f));
		bombIdleSeq.Insert(0.1f, gameObject.Rotate(-20f, 0.1f));
		bombIdleSeq.Play();
	}
	
	/// <summary>
	/// Turns an aurora bomb into a plain block of the given colour; its idle and danger tweens are
	/// stopped first.
	/// </summary>
	public void AnimationAurora(int color)
	{
		Debugger.Assert(blocks[X, Y] == this);
		StopAnimationAurora();
		StartCoroutine(CoAnimationAurora(color));
	}
	
	private IEnumerator CoAnimationAurora(int color)
	{
		limit.gameObject.SetActive(false);
		blockImage.gameObject.SetActive(false);
		aniBlockImage.gameObject.SetActive(false);
		
		BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
		blockCrash.Init(transform.localPosition);
		blockCrash.PlayAuroraBombCrash();
		bombFire.SetActive(false);
		yield return new WaitForSeconds(0.3f);
		
		// After 0.3s the piece becomes a plain BLOCK with the new colour and code, so GetSprite
		// and board logic see a normal block.
		isClearNeighbor = false;
		Vector3 pos = GetPos(X, Y);
		transform.localPosition = pos;
		blockType = BLOCK_TYPE.BLOCK;
		blockBlocker = BLOCK_BLOCKER.NONE;
		// blocks[X, Y] is this piece, as AnimationAurora asserts.
		blocks[X, Y].blockNum = color;
		SetColor(color);
		blockCrash.PlayBlockChange();
		yield return new WaitForSeconds(0.2f);
		
		blockImage.gameObject.SetActive(true);
		SetSprite();
		yield return new WaitForSeconds(1f);
		
		// Only after the full 1.5s does the piece leave the aurora list.
		RemoveAurora(false);
	}
	
	public void AnimationFrozenStar()
	{
		Debugger.Assert(blocks[X, Y] == this);
		StartCoroutine(CoAnimationFrozenStar());
	}
	
	/// <summary>
	/// The kind switches at once to a fixed, colourless frozen star with code 58, so board logic
	/// treats it as one immediately. The ice sprite replaces the old image only after the 1s
	/// effect.
	/// </summary>
	private IEnumerator CoAnimationFrozenStar()
	{
		blockType = BLOCK_TYPE.BLOCKER;
		blockBlocker = BLOCK_BLOCKER.FROZENSTAR;
		blocks[X, Y].blockNum = 58;
		isFixed = true;
		SetColor(0);
		isClearNeighbor = true;
		frozenstars.Add(this);
		
		BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
		blockCrash.Init(transform.localPosition);
		blockCrash.PlayFrozen();
		BMSoundHelper.Play("icy", false, 1f);
		yield return new WaitForSeconds(1f);
		
		blockImage.spriteName = "ice_00";
		stateSprite.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Completing the danger sequence runs its OnComplete, which shows the fire and resets the
	/// image position; the last line then hides the fire again, so this order matters. The label
	/// takes the last movebombTextColor entry.
	/// </summary>
	public void StopAnimationBomb()
	{
		if (bombIdleSeq != null)
		{
			Holoville.HOTween.HOTween.Kill(bombIdleSeq);
			bombIdleSeq = null;
		}
		if (bombDangerSeq != null)
		{
			Holoville.HOTween.HOTween.Complete(bombDangerSeq);
			bombDangerSeq = null;
		}
		limit.color = movebombTextColor[5];
		transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		bombFire.SetActive(false);
	}
	
	/// <summary>
	/// Same as StopAnimationBomb, but the label colour is kept.
	/// </summary>
	public void StopAnimationAurora()
	{
		if (bombIdleSeq != null)
		{
			Holoville.HOTween.HOTween.Kill(bombIdleSeq);
			bombIdleSeq = null;
		}
		if (bombDangerSeq != null)
		{
			Holoville.HOTween.HOTween.Complete(bombDangerSeq);
			bombDangerSeq = null;
		}
		transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		bombFire.SetActive(false);
	}
	
	/// <summary>
	/// Adds addLife to every live move and aurora bomb with no clamp, then refreshes each label and
	/// danger state. A result of 5 or less replays the danger pulse; a larger one plays the ticking
	/// sound.
	/// </summary>
	public static void AddLifeMoveBomb(int addLife)
	{
		for (int i = 0, count = movebombs.Count; i < count; i++)
		{
			movebombs[i].life += addLife;
			movebombs[i].SetLimit();
			movebombs[i].SetBombStatus(false, false);
		}
		for (int i = 0, count = aurorabombs.Count; i < count; i++)
		{
			aurorabombs[i].life += addLife;
			aurorabombs[i].SetLimit();
			aurorabombs[i].SetBombStatus(false, true);
		}
	}
	
	public static void StopAnimationAllBomb()
	{
		for (int i = 0, count = movebombs.Count; i < count; i++)
		{
			movebombs[i].StopAnimationBomb();
		}
		for (int i = 0, count = aurorabombs.Count; i < count; i++)
		{
			aurorabombs[i].StopAnimationAurora();
		}
	}
	
	/// <summary>
	/// Parents the label and fire under the image (aniBlockImage for aurora bombs) so they pulse
	/// with it, and pulls the image 2 units along −z. It then scales the image to 1.2 and back over
	/// 1s. On completion the fire shows and the image's local position returns to zero.
	/// </summary>
	public void AnimationBombDanger(bool isAurora)
	{
		GameObject target;
		if (isAurora)
			target = aniBlockImage.gameObject;
		else
			target = blockImage.gameObject;
		
		limit.gameObject.transform.parent = target.transform;
		bombFire.transform.parent = target.transform;
		
		Vector3 pos = target.transform.localPosition;
		pos.z -= 2f;
		limit.transform.localPosition = new Vector3(-0.01f, 0.57f, -1f);
		target.transform.localPosition = pos;
		
		BMSoundHelper.Play("bomb_danger", false, 1f);
		
		bombDangerSeq = new Holoville.HOTween.Sequence(
			new Holoville.HOTween.SequenceParms()
				.OnComplete(() =>
			{
				bombFire.SetActive(true);
				target.transform.localPosition = Vector3.zero;
			}));
		
		Holoville.HOTween.TweenParms tweenParam = new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one * 1.2f);
		bombDangerSeq.Insert(0f, Holoville.HOTween.HOTween.To(target.transform, 0.5f, tweenParam));
		tweenParam = new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one);
		bombDangerSeq.Insert(0.5f, Holoville.HOTween.HOTween.To(target.transform, 0.5f, tweenParam));
		bombDangerSeq.Play();
	}
	
	/// <summary>
	/// Replays the danger pulse for each bomb with 5 or fewer turns left; the others are left as
	/// they are.
	/// </summary>
	public static void PlayBombDanger()
	{
		for (int i = 0, count = movebombs.Count; i < count; i++)
		{
			if (movebombs[i].Life <= 5)
				movebombs[i].AnimationBombDanger(false);
		}
		for (int i = 0, count = aurorabombs.Count; i < count; i++)
		{
			if (aurorabombs[i].Life <= 5)
				aurorabombs[i].AnimationBombDanger(true);
		}
	}
	
	/// <summary>
	/// Integer Random.Range excludes 50, so the new code is 45–49 and the colour 1–5, possibly the
	/// same as before. Non-cubes and off-board pieces are ignored.
	/// </summary>
	public void ChangeShiningCube()
	{
		if (HasOutRange(X, Y)) return;
		Debugger.Assert(blocks[X, Y] == this);
		if (blockBlocker != BLOCK_BLOCKER.SHININGCUBE) return;
		
		int newBlockNum = UnityEngine.Random.Range(45, 50);
		blocks[X, Y].blockNum = newBlockNum;
		SetColor(newBlockNum - 44);
		StartCoroutine(CoChangeShiningCube());
	}
	
	private IEnumerator CoChangeShiningCube()
	{
		// Kills colour tweens on the sprites themselves, so a change cut short does not fight the
		// new fade.
		Holoville.HOTween.HOTween.Kill(blockImage);
		Holoville.HOTween.HOTween.Kill(stateSprite);
		
		Holoville.HOTween.Sequence seq = new Holoville.HOTween.Sequence();
		shine.gameObject.SetActive(true);
		shine.Reset();
		
		UnityEngine.Color color = blockImage.color;
		// Both sprites fade to 40% alpha over 0.4s. The two tweens share these parameters, so
		// SetSprite runs at the end of each and the new colour appears while the sprites are dim.
		Holoville.HOTween.TweenParms tweenParam = new Holoville.HOTween.TweenParms()
			.Prop("color", new UnityEngine.Color(color.r, color.g, color.b, 0.4f))
			.OnComplete(() => { SetSprite(); });
		seq.Insert(0f, Holoville.HOTween.HOTween.To(blockImage, 0.4f, tweenParam));
		seq.Insert(0f, Holoville.HOTween.HOTween.To(stateSprite, 0.4f, tweenParam));
		
		// Then both return to full alpha over 0.5s, and the shine effect is released and hidden.
		tweenParam = new Holoville.HOTween.TweenParms()
			.Prop("color", new UnityEngine.Color(color.r, color.g, color.b, 1f))
			.OnComplete(() =>
			{
				shine.Release();
				shine.gameObject.SetActive(false);
			});
		seq.Insert(0.4f, Holoville.HOTween.HOTween.To(blockImage, 0.5f, tweenParam));
		seq.Insert(0.4f, Holoville.HOTween.HOTween.To(stateSprite, 0.5f, tweenParam));
		seq.Play();
		
		yield return new WaitForSeconds(1f);
	}
	
	/// <summary>
	/// Applies one hit to a blocker, lowering life first. Depending on its kind, the piece either
	/// plays a partial-hit effect and stays, or leaves the board. It leaves by flying to target
	/// when isClearBlockerGame is set and a target exists, or else by falling off in
	/// CoAnimationUpAndDown. Bombs and frozen stars leave their lists and crash at once.
	/// </summary>
	public void AnimationBlocker(GameObject target, bool isClearBlockerGame)
	{
		if (HasOutRange(X, Y)) return;
		Debugger.Assert(blocks[X, Y] == this);
		
		life--;
		// Ice cream leaves on any hit, whatever life remains.
		if (blockBlocker == BLOCK_BLOCKER.ICECREAM || blockBlocker == BLOCK_BLOCKER.ICECREAM2)
		{
			if (isClearBlockerGame && target != null)
				AnimationBlocker(target.transform.position, target.transform.localScale.y, isClearBlockerGame, "move_target_collect");
			else
				TaskManager.StartCoroutine(CoAnimationUpAndDown());
		}
		else if (blockBlocker == BLOCK_BLOCKER.JOLLYFISH1 || blockBlocker == BLOCK_BLOCKER.JOLLYFISH2)
		{
			if (life == 0)
			{
				if (isClearBlockerGame && target != null)
					AnimationJollyFish(false, target.transform.position);
				else
					TaskManager.StartCoroutine(CoAnimationUpAndDown());
			}
			else
			{
				// A partial hit steps the code down and re-inits in place: 34 (JOLLYFISH2, life 2
				// → 1) becomes 33, and Init sets life to blockerLifes[3] = 1.
				blockNum--;
				Init(X, Y, (byte)blockNum, 0);
				AnimationJollyFish(true, Vector3.zero);
			}
		}
		else if (blockBlocker == BLOCK_BLOCKER.STARDUST)
		{
			if (life == 0)
			{
				if (isClearBlockerGame && target != null)
					TaskManager.StartCoroutine(CoAnimationStarDust(target.transform.position, target.GetComponent<Renderer>().bounds.size.y, isClearBlockerGame));
				else
					TaskManager.StartCoroutine(CoAnimationUpAndDown());
			}
			else
			{
				// Stardust loses a layer, e.g. code 37 becomes 36; life was already lowered above.
				// X < 5 is passed to RemoveStarDust.
				blockNum--;
				starDust.RemoveStarDust(X < 5);
			}
		}
		else if (blockBlocker == BLOCK_BLOCKER.MOVEBOMB)
		{
			RemoveMoveBomb(true);
			if (bombIdleSeq != null)
				Holoville.HOTween.HOTween.Kill(bombIdleSeq);
			transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			// Crash sees type BLOCKER and routes the piece to CrashBlocker.
			Crash(BoardControl.ITEM_MODE.NONE, false);
		}
		else if (blockBlocker == BLOCK_BLOCKER.SHININGCUBE)
		{
			if (target != null)
				AnimationBlocker(target.transform.position, target.transform.localScale.y, isClearBlockerGame, "move_target_collect");
			else
				Crash(BoardControl.ITEM_MODE.NONE, false);
		}
		else if (blockBlocker == BLOCK_BLOCKER.AURORABOMB)
		{
			RemoveAurora(true);
			if (bombIdleSeq != null)
				Holoville.HOTween.HOTween.Kill(bombIdleSeq);
			transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			Crash(BoardControl.ITEM_MODE.NONE, false);
		}
		else if (blockBlocker == BLOCK_BLOCKER.FROZENSTAR)
		{
			RemoveFrozenStar(true);
			transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			Crash(BoardControl.ITEM_MODE.NONE, false);
		}
	}
	
	/// <summary>
	/// Detaches the piece and hides its image, then sends a GainedMission copy, drawn with
	/// GetSprite(BlockNum), flying to targetPos. The effect's callback hands the piece back to the
	/// pool.
	/// </summary>
	public void AnimationBlocker(Vector3 targetPos, float size, bool isClearBlockerGame, string collectSound)
	{
		Debugger.Assert(true, "BlockControl.CoAnimationBlocker: targetPos is null");
		blockImage.gameObject.SetActive(false);
		
		blocks[X, Y] = null;
		_x = -1;
		_y = -1;
		GetComponent<Collider>().enabled = false;
		if (selected.gameObject.activeSelf)
			Select(false);
		
		GainedMission gainedMission = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
		gainedMission.Init(transform.localPosition, false);
		gainedMission.PlayBlocker(targetPos, size, isClearBlockerGame, collectSound, GetSprite(BlockNum), () => { LogicalCrashBlock(); }, false);
	}
	
	/// <summary>
	/// With isFrozen true, the piece stays on the board and only an effect plays; otherwise it
	/// detaches and flies to targetPos as in AnimationBlocker.
	/// </summary>
	private void AnimationJollyFish(bool isFrozen, Vector3 targetPos)
	{
		if (isFrozen)
		{
			BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
			blockCrash.Init(transform.localPosition);
			blockCrash.PlayJollyFish();
		}
		else
		{
			blockImage.gameObject.SetActive(false);
			
			blocks[X, Y] = null;
			_x = -1;
			_y = -1;
			GetComponent<Collider>().enabled = false;
			if (selected.gameObject.activeSelf)
				Select(false);
			
			GainedMission gainedMission = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
			gainedMission.Init(transform.localPosition, false);
			gainedMission.PlayJollyFish(targetPos, () => { LogicalCrashBlock(); }, false);
		}
	}
	
	/// <summary>
	/// Detaches the piece and lets starDust send its remaining layers to the target. The target's z
	/// is set 1 below this piece's and its x is nudged by 0.05. This method does not itself hand
	/// the piece to the pool.
	/// </summary>
	private IEnumerator CoAnimationStarDust(Vector3 targetPos, float size, bool isClearBlockerGame)
	{
		Debugger.Assert(true, "BlockControl.CoAnimationStarDust : targetPos is null");
		blockImage.gameObject.SetActive(false);
		
		blocks[X, Y] = null;
		_x = -1;
		_y = -1;
		GetComponent<Collider>().enabled = false;
		if (selected.gameObject.activeSelf)
			Select(false);
		
		Vector3 startPos = transform.position;
		targetPos.z = startPos.z - 1f;
		targetPos.x += 0.05f;
		starDust.AllRemoveStarDust(targetPos, gameObject, size);
		yield return new WaitForSeconds(0.5f);
	}
	
	/// <summary>
	/// Knocks a piece off the board while it spins. It rises 1.5 cells while moving sideways: 0.7
	/// cells right from columns below 5, 2 cells left otherwise. It then drops 2.2 cells, ending
	/// 0.7 cells below where it started, and the object is deactivated when the drop ends.
	/// </summary>
	private IEnumerator CoAnimationUpAndDown()
	{
		// X must be read before the reset below turns it into -1.
		int startX = X;
		blocks[X, Y] = null;
		_x = -1;
		_y = -1;
		GetComponent<Collider>().enabled = false;
		if (selected.gameObject.activeSelf)
			Select(false);
		
		Vector3 startPos = transform.localPosition;
		startPos.z -= 1.5f;
		
		Holoville.HOTween.Sequence blockerSeq = new Holoville.HOTween.Sequence();
		
		Vector3 targetMiddlePos = startPos;
		targetMiddlePos.y += AccessOption.CELL_SCALE * 1.5f;
		targetMiddlePos.x += startX < 5 ? AccessOption.CELL_SCALE * 0.7f : -AccessOption.CELL_SCALE * 2f;
		
		Vector3 targetPos = targetMiddlePos;
		targetPos.y -= AccessOption.CELL_SCALE * 2.2f;
		
		Holoville.HOTween.TweenParms parm = new Holoville.HOTween.TweenParms()
			.Prop("localPosition", targetMiddlePos)
			.Ease(Holoville.HOTween.EaseType.EaseOutSine);
		blockerSeq.Insert(0f, Holoville.HOTween.HOTween.To(transform, 0.4f, parm));
		blockerSeq.Insert(0f, gameObject.Rotate(180f, 0.8f));
		
		parm = new Holoville.HOTween.TweenParms()
			.Prop("localPosition", targetPos)
			.Ease(Holoville.HOTween.EaseType.EaseInOutQuad)
			.OnComplete(() => { gameObject.SetActive(false); });
		blockerSeq.Insert(0.4f, Holoville.HOTween.HOTween.To(transform, 0.4f, parm));
		blockerSeq.AppendInterval(0.5f);
		blockerSeq.Play();
		
		yield return new WaitForSeconds(0.5f);
	}
	
	/// <summary>
	/// Penguins ignore item crashes and stay on the board. Every other piece detaches first.
	/// Penguins, items and blockers then play their own effect. Other pieces use the default or
	/// layered crash when no item is in use, and the hammer crash for any item mode.
	/// </summary>
	public void Crash(BoardControl.ITEM_MODE itemMode, bool isLayeredBlock)
	{
		if (HasOutRange(X, Y)) return;
		Debugger.Assert(blocks[X, Y] == this);
		
		if (blockType == BLOCK_TYPE.PENGUIN && itemMode != BoardControl.ITEM_MODE.NONE)
			return;
		
		blocks[X, Y] = null;
		_x = -1;
		_y = -1;
		GetComponent<Collider>().enabled = false;
		if (selected.gameObject.activeSelf)
			Select(false);
		
		if (blockType == BLOCK_TYPE.PENGUIN)
			CrashPenguin();
		else if (blockType == BLOCK_TYPE.ITEM)
			CrashItem();
		else if (blockType == BLOCK_TYPE.BLOCKER)
			CrashBlocker();
		else if (itemMode == BoardControl.ITEM_MODE.NONE)
			CrashEtcBlock(isLayeredBlock);
		else
			CrashHammer();
	}
	
	private void CrashPenguin()
	{
		BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
		blockCrash.Init(transform.localPosition);
		blockImage.gameObject.SetActive(false);
		coinSprite.gameObject.SetActive(false);
		blockCrash.PlayCrashPenguin(() => { LogicalCrashBlock(); });
	}
	
	/// <summary>
	/// The image stays visible until the effect's callback hides it, together with the UFO light.
	/// </summary>
	private void CrashItem()
	{
		BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
		blockCrash.Init(transform.localPosition);
		blockCrash.PlayCrashItem(() =>
		{
			blockImage.gameObject.SetActive(false);
			ufoLight.SetActive(false);
			LogicalCrashBlock();
		});
	}
	
	/// <summary>
	/// colorType − 1 gives the effect a 0-based colour, e.g. RED (2) gives 1.
	/// </summary>
	private void CrashBlocker()
	{
		blockImage.gameObject.SetActive(false);
		BlockCrash blockCrash;
		switch (blockBlocker)
		{
		// These three share a mission-clear effect that is abandoned after 0.5s, and its callback
		// hands the piece back to the pool.
		case BLOCK_BLOCKER.ICECREAM:
		case BLOCK_BLOCKER.ICECREAM2:
		case BLOCK_BLOCKER.JOLLYFISH1:
			GainedMission gainedMission = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
			gainedMission.Init(transform.localPosition, false);
			gainedMission.PlayClearMission();
			gainedMission.Abandon(0.5f, () => { LogicalCrashBlock(); });
			break;
		case BLOCK_BLOCKER.MOVEBOMB:
			limit.gameObject.SetActive(false);
			bombFire.SetActive(false);
			blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
			blockCrash.Init(transform.localPosition);
			blockCrash.PlayCrashDefault(colorType - 1, () => { LogicalCrashBlock(); });
			break;
		case BLOCK_BLOCKER.SHININGCUBE:
			blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
			blockCrash.Init(transform.localPosition);
			blockCrash.PlayCrashDefault(colorType - 1, () => { LogicalCrashBlock(); });
			break;
		case BLOCK_BLOCKER.AURORABOMB:
			limit.gameObject.SetActive(false);
			bombFire.SetActive(false);
			aniBlockImage.gameObject.SetActive(false);
			blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
			blockCrash.Init(transform.localPosition);
			blockCrash.PlayCrashAuroraBomb(() => { LogicalCrashBlock(); });
			break;
		case BLOCK_BLOCKER.FROZENSTAR:
			blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
			blockCrash.Init(transform.localPosition);
			blockCrash.PlayCrashFrozenstar(() => { LogicalCrashBlock(); });
			break;
		default:
			Debugger.Assert(true, "BlockControl.CrashBlocker -- blockBlocker " + blockBlocker.ToString() + " invaild");
			break;
		}
	}
	
	private void CrashEtcBlock(bool isLayeredBlock)
	{
		blockImage.gameObject.SetActive(false);
		BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
		blockCrash.Init(transform.localPosition);
		if (isLayeredBlock)
			blockCrash.PlayCrashLayered(() => { LogicalCrashBlock(); });
		else
			blockCrash.PlayCrashDefault(colorType - 1, () => { LogicalCrashBlock(); });
	}
	
	/// <summary>
	/// The sprites stay visible until the hammer effect calls back; the callback hides them, plays
	/// the crush sound and hands the piece back.
	/// </summary>
	private void CrashHammer()
	{
		BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
		blockCrash.Init(transform.localPosition);
		blockCrash.PlayCrashHammer(colorType - 1, () =>
		{
			blockImage.gameObject.SetActive(false);
			stateSprite.gameObject.SetActive(false);
			BMSoundHelper.Play("block_crush", false, 1f);
			LogicalCrashBlock();
		});
	}
	
	/// <summary>
	/// Hops up by 5% of the image height and back, 0.0833s each way; a piece not on the board does
	/// nothing.
	/// </summary>
	public void Bounce()
	{
		if (HasOutRange(X, Y) || blocks[X, Y] == null) return;
		
		Vector3 origin = transform.localPosition;
		Vector3 top = transform.localPosition;
		top.y += blockImage.GetComponent<Renderer>().bounds.size.y * 0.05f;
		
		bounceSeq = new Holoville.HOTween.Sequence();
		bounceSeq.Append(Holoville.HOTween.HOTween.To(transform, 0.0833f, new Holoville.HOTween.TweenParms().Prop("localPosition", top).Ease(Holoville.HOTween.EaseType.EaseOutQuad, 10f)));
		bounceSeq.Append(Holoville.HOTween.HOTween.To(transform, 0.0833f, new Holoville.HOTween.TweenParms().Prop("localPosition", origin).Ease(Holoville.HOTween.EaseType.EaseInQuad, 10f)));
		bounceSeq.Play();
	}
	
	public void Select(bool isSelected)
	{
		selected.gameObject.SetActive(isSelected);
	}
	
	/// <summary>
	/// Only plain blocks change. Colour and code are set at once, but the sprite updates only when
	/// the change effect calls back; PAINT mode is passed to the effect as a flag.
	/// </summary>
	public void ChangeColor(int color, BoardControl.ITEM_MODE itemMode = BoardControl.ITEM_MODE.MAGIC_STICK)
	{
		Debugger.Assert(blocks[X, Y] == this);
		if (blockType != BLOCK_TYPE.BLOCK) return;
		
		blocks[X, Y].blockNum = color;
		SetColor(color);
		BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
		blockCrash.Init(transform.localPosition);
		blockCrash.PlayChangeBlock(itemMode == BoardControl.ITEM_MODE.PAINT, color - 1, () => { SetSprite(); });
	}
	
	/// <summary>
	/// Shrinks the image and selection to 10% over time, swaps the sprite at the smallest point,
	/// then grows them back over the same time. Only the stored colour is read, so SetColor must
	/// run first.
	/// </summary>
	public void ChangeColorWithAnimation(float time)
	{
		Debugger.Assert(blocks[X, Y] == this);
		if (changeColorSeq != null)
			Holoville.HOTween.HOTween.Kill(changeColorSeq);
		
		blockImage.transform.localScale = Vector3.one;
		selected.transform.localScale = Vector3.one;
		
		changeColorSeq = new Holoville.HOTween.Sequence();
		changeColorSeq.Append(Holoville.HOTween.HOTween.To(blockImage.transform, time, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one * 0.1f)));
		changeColorSeq.Insert(0f, Holoville.HOTween.HOTween.To(selected.transform, time, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one * 0.1f)));
		changeColorSeq.Append(Holoville.HOTween.HOTween.To(blockImage.transform, time, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one)));
		changeColorSeq.Insert(time, Holoville.HOTween.HOTween.To(selected.transform, time, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one)));
		changeColorSeq.InsertCallback(time, () => { SetSprite(); });
		changeColorSeq.Play();
	}
	
	/// <summary>
	/// Counts the piece as moving and moves its grid entry to the new cell at once, then animates
	/// from the old cell's position. Finishing transform tweens first keeps something like a bounce
	/// from overwriting the coroutine's positions. isDrop picks the jump-and-fall motion, which
	/// ignores dur.
	/// </summary>
	public void MoveTo(int _x, int _y, float dur, bool isDrop = false)
	{
		Debugger.Assert(!HasOutRange(_x, _y));
		movingBlockCnt++;
		isMoving = true;
		
		// from must be taken before Set changes X and Y.
		Vector3 from = GetPos(X, Y);
		Vector3 to = GetPos(_x, _y);
		Set(_x, _y);
		Holoville.HOTween.HOTween.Complete(transform);
		
		object[] param = new object[] { from, to, dur };
		if (isDrop)
			StartCoroutine("CoMoveBlocksByVel", param);
		else
			StartCoroutine("CoMoveBlocksByTime", param);
	}
	
	/// <summary>
	/// The grid cell is already set; this only animates from a given local position to that cell's
	/// position, always with the timed motion.
	/// </summary>
	public void MoveFrom(Vector3 from, float dur, bool isDrop = false)
	{
		Debugger.Assert(true, "BlockControl.MoveFrom : from is null");
		movingBlockCnt++;
		isMoving = true;
		
		// Finishing transform tweens first stops them overriding the start position set next.
		Holoville.HOTween.HOTween.Complete(transform);
		transform.localPosition = from;
		Vector3 to = GetPos(X, Y);
		
		object[] param = new object[] { from, to, dur };
		StartCoroutine("CoMoveBlocksByTime", param);
	}
	
	/// <summary>
	/// Frame-based motion. The piece first rises, speeding up by 0.06 per frame, to a quarter of
	/// the image height above from, clamped there. It then keeps that velocity and adds 0.06 per
	/// frame toward the target, so it slows, turns and falls. It ends once it is no higher than the
	/// target and snaps to it.
	/// </summary>
	private IEnumerator CoMoveBlocksByVel(object[] param)
	{
		Debugger.Assert(param != null, "BlockControl.CoMoveBlocksByVel : param is null");
		Vector3 from = (Vector3)param[0];
		Vector3 to = (Vector3)param[1];
		Vector3 vel = Vector3.zero;
		Vector3 pos = transform.localPosition;
		
		Vector3 jumpPos = from;
		jumpPos.y += blockImage.GetComponent<Renderer>().bounds.size.y * 0.25f;
		
		while (transform.localPosition.y < jumpPos.y)
		{
			vel += Vector3.up * 0.06f;
			pos += vel;
			Vector3 diff = pos - jumpPos;
			if (diff.y > 0f)
				transform.localPosition = jumpPos;
			else
				transform.localPosition = pos;
			yield return null;
		}
		
		pos = transform.localPosition;
		Vector3 offset = to - pos;
		offset.Normalize();
		while (to.y < transform.localPosition.y)
		{
			vel += offset * 0.06f;
			pos += vel;
			Vector3 diff = to - pos;
			if (diff.y > 0f)
				transform.localPosition = to;
			else
				transform.localPosition = pos;
			yield return null;
		}
		
		BMSoundHelper.Play("block_down", false, 1f);
		transform.localPosition = to;
		movingBlockCnt--;
		isMoving = false;
		Debugger.Assert(movingBlockCnt >= 0);
	}
	
	/// <summary>
	/// Uniform acceleration from rest that covers the distance in dur: from d = ½·a·t², ACC =
	/// 2d/dur². E.g. a distance of 3 over 0.5s gives ACC = 24 and an end speed of 12.
	/// </summary>
	private IEnumerator CoMoveBlocksByTime(object[] param)
	{
		Debugger.Assert(param != null, "BlockControl.CoMoveBlocksByTime : param is null");
		Vector3 from = (Vector3)param[0];
		Vector3 to = (Vector3)param[1];
		float dur = (float)param[2];
		Vector3 vel = Vector3.zero;
		Vector3 pos = transform.localPosition;
		float elp = Time.deltaTime;
		
		Vector3 offset = to - from;
		float distance = offset.magnitude;
		offset.Normalize();
		float ACC = 2f * distance / (dur * dur);
		
		while (elp < dur)
		{
			vel += offset * (ACC * Time.deltaTime);
			pos += vel * Time.deltaTime;
			Vector3 diff = to - pos;
			// The piece is placed on the destination whenever the remaining offset has a positive
			// x or y part; for a downward move this happens once it passes the target.
			if (diff.x > 0f || diff.y > 0f)
				transform.localPosition = to;
			else
				transform.localPosition = pos;
			yield return null;
			elp += Time.deltaTime;
		}
		
		// After the loop the piece is snapped to the exact destination and then counted as
		// stopped.
		BMSoundHelper.Play("block_down", false, 1f);
		transform.localPosition = to;
		movingBlockCnt--;
		isMoving = false;
		Debugger.Assert(movingBlockCnt >= 0);
	}
	
	/// <summary>
	/// Readies the object for reuse. It turns the collider back on, marks the piece off the board,
	/// stops kind-specific tweens, hides overlays, removes the piece from every special list, and
	/// restores transform scale, rotation and image offset. Init then sets kind and position.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		GetComponent<Collider>().enabled = true;
		_x = -1;
		_y = -1;
		
		if (penguinIdleSeq != null)
		{
			Holoville.HOTween.HOTween.Kill(penguinIdleSeq);
			penguinIdleSeq = null;
		}
		if (stardustNotMoveSeq != null)
		{
			Holoville.HOTween.HOTween.Kill(stardustNotMoveSeq);
			stardustNotMoveSeq = null;
		}
		if (bombIdleSeq != null)
		{
			Holoville.HOTween.HOTween.Kill(bombIdleSeq);
			bombIdleSeq = null;
		}
		if (bombDangerSeq != null)
		{
			// Completing runs the sequence's OnComplete, which resets the image position that
			// AnimationBombDanger changed.
			Holoville.HOTween.HOTween.Complete(bombDangerSeq);
			bombDangerSeq = null;
		}
		
		blockImage.gameObject.SetActive(true);
		selected.gameObject.SetActive(false);
		coinSprite.gameObject.SetActive(false);
		ufoLight.SetActive(false);
		stateSprite.gameObject.SetActive(false);
		starDust.gameObject.SetActive(false);
		limit.gameObject.SetActive(false);
		bombFire.SetActive(false);
		aniBlockImage.gameObject.SetActive(false);
		shine.gameObject.SetActive(false);
		
		RemoveMoveBomb(false);
		RemoveShiningCube(false);
		RemoveAurora(false);
		RemoveFrozenStar(false);
		
		Holoville.HOTween.HOTween.Kill(blockImage.transform);
		blockImage.transform.localScale = Vector3.one;
		blockImage.transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		transform.localScale = Vector3.one * (AccessOption.CELL_SCALE / 1.33f);
	}
	
	/// <summary>
	/// Tint for each colour value; 0 and anything outside 1–5 give white.
	/// </summary>
	public UnityEngine.Color GetPopEffectColor()
	{
		if (ColorType == 1)
			return new UnityEngine.Color(28/255f, 200/255f, 1f, 1f);
		if (ColorType == 2)
			return new UnityEngine.Color(1f, 79/255f, 126/255f, 1f);
		if (ColorType == 4)
			return new UnityEngine.Color(1f, 220/255f, 31/255f, 1f);
		if (ColorType == 5)
			return new UnityEngine.Color(95/255f, 241/255f, 73/255f, 1f);
		if (ColorType == 3)
			return new UnityEngine.Color(188/255f, 108/255f, 1f, 1f);
		return UnityEngine.Color.white;
	}
	
	public Point Point()
	{
		return new Point(X, Y);
	}
	
	/// <summary>
	/// Yoyo loops of count × 2 make each count one shrink to 80% and one return. E.g. count 3 gives
	/// 6 halves of AUTO_HINT_FREQ each and ends at full size. Stopping kills both tweens and
	/// restores the scale at once.
	/// </summary>
	public void HintAnimation(bool isPlay, int count)
	{
		float duration = AccessOption.AUTO_HINT_FREQ;
		Vector3 scale = Vector3.one;
		if (isPlay)
		{
			Holoville.HOTween.TweenParms tweenParam = new Holoville.HOTween.TweenParms()
				.Prop("localScale", scale * 0.8f)
				.Loops(count * 2, Holoville.HOTween.LoopType.Yoyo);
			hintTweener = Holoville.HOTween.HOTween.To(blockImage.transform, duration, tweenParam);
			hintTweener2 = Holoville.HOTween.HOTween.To(selected.transform, duration, tweenParam);
		}
		else
		{
			if (hintTweener != null)
				hintTweener.Kill();
			if (hintTweener2 != null)
				hintTweener2.Kill();
			blockImage.transform.localScale = scale;
			selected.transform.localScale = scale;
		}
	}
	
	public static int GetMovingBlockCount()
	{
		return movingBlockCnt;
	}
	
	/// <summary>
	/// Forces the moving counter to zero without touching any piece's isMoving.
	/// </summary>
	public static void SetInitBlockCount()
	{
		movingBlockCnt = 0;
	}
	
	/// <summary>
	/// The image grows from 10% to full over time. The selection starts growing only once the image
	/// has finished, so the whole animation takes 2 × time.
	/// </summary>
	public void AnimationRegeneration(float time)
	{
		Debugger.Assert(blocks[X, Y] == this);
		if (regenerationSeq != null)
			Holoville.HOTween.HOTween.Kill(regenerationSeq);
		
		blockImage.transform.localScale = Vector3.one * 0.1f;
		blockImage.transform.localPosition = Vector3.zero;
		selected.transform.localScale = Vector3.one * 0.1f;
		
		regenerationSeq = new Holoville.HOTween.Sequence();
		regenerationSeq.Append(Holoville.HOTween.HOTween.To(blockImage.transform, time, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one)));
		regenerationSeq.Insert(time, Holoville.HOTween.HOTween.To(selected.transform, time, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one)));
		regenerationSeq.Play();
	}
	
	/// <summary>
	/// Final step of every removal. It clears the grid cell if the piece still holds one, drops the
	/// piece from all special lists, and hands the object back to BMPool. Effects call it through
	/// their callbacks.
	/// </summary>
	public void LogicalCrashBlock()
	{
		if (!HasOutRange(X, Y))
		{
			blocks[X, Y] = null;
			_x = -1;
			_y = -1;
		}
		if (movebombs.Contains(this))
			movebombs.Remove(this);
		if (shiningcubes.Contains(this))
			shiningcubes.Remove(this);
		if (aurorabombs.Contains(this))
			aurorabombs.Remove(this);
		if (frozenstars.Contains(this))
			frozenstars.Remove(this);
		BMPool.Abandon(gameObject);
	}
	
	/// <summary>
	/// Endless 0.7s squash-and-stretch on the image.
	/// </summary>
	public void AnimationPenguinIdle()
	{
		if (penguinIdleSeq != null)
			Holoville.HOTween.HOTween.Kill(penguinIdleSeq);
		
		blockImage.transform.localScale = Vector3.one;
		penguinIdleSeq = new Holoville.HOTween.Sequence(new Holoville.HOTween.SequenceParms().Loops(-1));
		penguinIdleSeq.Insert(0f, Holoville.HOTween.HOTween.To(blockImage.transform, 0.3f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1.05f, 0.9f, 1f)).Ease(Holoville.HOTween.EaseType.Linear)));
		penguinIdleSeq.Insert(0.3f, Holoville.HOTween.HOTween.To(blockImage.transform, 0.3f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(0.95f, 1.05f, 1f)).Ease(Holoville.HOTween.EaseType.Linear)));
		penguinIdleSeq.Insert(0.6f, Holoville.HOTween.HOTween.To(blockImage.transform, 0.1f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one).Ease(Holoville.HOTween.EaseType.Linear)));
		penguinIdleSeq.Play();
	}
	
	/// <summary>
	/// Moves the image endlessly along a curved path, one loop left of (0, 0.13) and then one to
	/// the right, 2.5s per round. It also restarts the blink coroutine, which runs only while this
	/// tween exists.
	/// </summary>
	public void AnimationStardustIdle()
	{
		if (stardustIdleTweener != null)
			stardustIdleTweener.Kill();
		
		Vector3 center = new Vector3(0f, 0.13f, 0f);
		Vector3[] path = new Vector3[]
		{
			center,
			new Vector3(center.x - 0.08f, center.y - 0.08f, center.z),
			new Vector3(center.x - 0.1f, center.y, center.z),
			new Vector3(center.x - 0.08f, center.y + 0.08f, center.z),
			center,
			new Vector3(center.x + 0.08f, center.y - 0.08f, center.z),
			new Vector3(center.x + 0.1f, center.y, center.z),
			new Vector3(center.x + 0.08f, center.y + 0.08f, center.z),
			center
		};
		blockImage.transform.localPosition = path[0];
		
		Holoville.HOTween.TweenParms tweenParam = new Holoville.HOTween.TweenParms()
			.Prop("localPosition", new Holoville.HOTween.Plugins.PlugVector3Path(path, Holoville.HOTween.PathType.Curved))
			.Loops(-1)
			.Ease(Holoville.HOTween.EaseType.Linear);
		stardustIdleTweener = Holoville.HOTween.HOTween.To(blockImage.transform, 2.5f, tweenParam);
		// The blink started in OnEnable ended at once, as Init makes the tween only after that.
		StopCoroutine("CoAnimationStarDustEye");
		StartCoroutine("CoAnimationStarDustEye");
	}
	
	public void AnimationBombIdle()
	{
		if (bombIdleSeq != null)
			Holoville.HOTween.HOTween.Kill(bombIdleSeq);
		
		float duration = UnityEngine.Random.Range(0.5f, 0.7f);
		transform.localRotation = Quaternion.Euler(0f, 0f, -10f);
		bombIdleSeq = new Holoville.HOTween.Sequence(new Holoville.HOTween.SequenceParms().Loops(-1));
		bombIdleSeq.Insert(0f, gameObject.Rotate(20f, duration));
		bombIdleSeq.Insert(duration, gameObject.Rotate(-20f, duration));
		bombIdleSeq.Play();
	}

	#region CoAnimationStarDustEye
	private System.Collections.IEnumerator CoAnimationStarDustEye()
	{
		string strColor = string.Empty;
		// The colour name is read once, when the coroutine starts; colourless stardust uses the
		// plain "stardust" sprite names.
		if(ColorType > 0)
		{
			strColor = ((BLOCK_COLOR)ColorType).ToString().ToLower();
		}
		
		// The blink runs only while the stardust idle tween exists. OnEnable starts this for every
		// block, and it ends at once there; AnimationStardustIdle starts it again for a stardust.
		while(stardustIdleTweener != null)
		{
			blockImage.spriteName = strColor == string.Empty ? "stardust" : "stardust_" + strColor;
			yield return new WaitForSeconds(1.0f);
			blockImage.spriteName = strColor == string.Empty ? "stardust_ani" : "stardust_" + strColor + "_ani";
			yield return new WaitForSeconds(0.2f);	
		}
	}
	#endregion

	#region AnimataionStardustNotMove
	/// <summary>
	/// Stardust wobbles and moons grey out and wobble; other pieces wobble only when isForce is
	/// true.
	/// </summary>
	public void AnimationNotMove(bool isForce) 
	{
		if ( blockBlocker == BLOCK_BLOCKER.STARDUST)
		{
			AnimationStardustNotMove();
		}
		else if(blockType == BLOCK_TYPE.COMBINATION && blockCombination == BLOCK_COMBINATION.MOON)
		{
			AnimationMoonNotMove();
		}
		else if(isForce)
		{
			AnimationStardustNotMove();
		}
	}
	
	/// <summary>
	/// Shrinks the image to 90% over 0.1s, then rotates it −10, +20, −20 and +10 degrees, a net of
	/// zero. The completion handler restores scale and rotation and runs callback if one is given.
	/// </summary>
	public void AnimationStardustNotMove(Action callback = null)
	{
		if(stardustNotMoveSeq != null)
		{
			Holoville.HOTween.HOTween.Kill(stardustNotMoveSeq);
		}

		blockImage.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

		stardustNotMoveSeq = new Holoville.HOTween.Sequence(
			new Holoville.HOTween.SequenceParms()
				.OnComplete(() => 
			{ 
				blockImage.transform.localScale = Vector3.one;
				blockImage.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
				if(callback != null)
					callback();
			}));

		Holoville.HOTween.TweenParms tweenParam 
			= new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3 (0.9f, 0.9f, 1f));
		
		stardustNotMoveSeq.Insert(0f, Holoville.HOTween.HOTween.To (blockImage.transform, 0.1f, tweenParam));
		
		// 조금 왼쪽으로 회전
		stardustNotMoveSeq.Insert(0.1f, blockImage.gameObject.Rotate (-10f, 0.05f));
		
		// 오른쪽으로 많이 회전
		stardustNotMoveSeq.Insert(0.15f, blockImage.gameObject.Rotate (20f, 0.1f));
		
		// 왼쪽으로 많이 회전
		stardustNotMoveSeq.Insert(0.25f, blockImage.gameObject.Rotate (-20f, 0.1f));
		
		// 다시 원래의 자리로 돌아옴
		stardustNotMoveSeq.Insert(0.35f, blockImage.gameObject.Rotate (10f, 0.05f));

		stardustNotMoveSeq.Play ();
	}
	
	/// <summary>
	/// The grey moon sprite shows until the wobble ends, when SetSprite restores the normal one.
	/// </summary>
	public void AnimationMoonNotMove()
	{
		if ( life == 1 ) {
			blockImage.spriteName = "moon5_gray";
		}
		else {
			blockImage.spriteName = "moon1_gray";
		}

		// 기본 sprite로 초기화 후 플레이
		AnimationStardustNotMove(() => { this.SetSprite(); });
	}
	#endregion
	
	/// <summary>
	/// Lowers a moon's life and code by one, not below 0 and 55, and plays the merge. E.g. 56 with
	/// life 2 becomes 55 with life 1, the half moon; at life 0 it becomes the full moon and leaves
	/// the board.
	/// </summary>
	public void AnimationCombination(GameObject target, Action callback)
	{
		if (HasOutRange(X, Y)) return;
		
		life = Mathf.Max(0, life - 1);
		if (blockCombination == BLOCK_COMBINATION.MOON)
		{
			blockNum = Mathf.Max(55, blockNum - 1);
			StartCoroutine(CoAnimationCombination(target, callback));
		}
	}
	
	private IEnumerator CoAnimationCombination(GameObject target, Action callback)
	{
		// The collider is off for the animation; only the half-moon branch turns it back on.
		GetComponent<Collider>().enabled = false;
		if (selected.gameObject.activeSelf)
			Select(false);
		
		BMSoundHelper.Play("fullmoon_sfx1", false, 1f);
		BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
		blockCrash.Init(transform.localPosition);
		blockCrash.PlayMoonMergeParticle(0.5f);
		
		if (life <= 0)
		{
			// If the sprite already shows this stage, the coroutine stops after the particle.
			if (blockImage.spriteName == "moon9")
				yield break;
			
			aniBlockImage.Play("fullmoon");
			aniBlockImage.gameObject.SetActive(true);
			blockImage.spriteName = "moon9";
			yield return new WaitForSeconds(0.7f);
			aniBlockImage.gameObject.SetActive(false);
			
			// With no target, or once the piece is off the board, it goes straight back to the
			// pool. callback must not be null here or below.
			if (HasOutRange(X, Y) || target == null)
			{
				LogicalCrashBlock();
				callback();
				yield break;
			}
			
			// AnimationBlocker detaches the piece and flies it to the target; callback runs 0.1s
			// later while the flight continues.
			AnimationBlocker(target.transform.position, target.transform.localScale.y, false, "fullmoon_sfx2");
			yield return new WaitForSeconds(0.1f);
			callback();
		}
		else
		{
			if (blockImage.spriteName == "moon5")
				yield break;
			
			aniBlockImage.Play("halfmoon");
			aniBlockImage.gameObject.SetActive(true);
			blockImage.spriteName = "moon5";
			yield return new WaitForSeconds(0.7f);
			aniBlockImage.gameObject.SetActive(false);
			GetComponent<Collider>().enabled = true;
		}
	}
	
	/// <summary>
	/// Runs on TaskManager. The piece leaves the board at once and shows merge particles. After
	/// 0.2s, the piece and the particles move to position over 0.5s, and then the piece goes back
	/// to the pool.
	/// </summary>
	public void MergeCombination(Vector3 position)
	{
		if (HasOutRange(X, Y)) return;
		Debugger.Assert(true, "BlockControl.MergeCombination : position is null");
		Debugger.Assert(blocks[X, Y] == this);
		TaskManager.StartCoroutine(CoMergeCombination(position));
	}
	
	private IEnumerator CoMergeCombination(Vector3 position)
	{
		blocks[X, Y] = null;
		_x = -1;
		_y = -1;
		life = 0;
		GetComponent<Collider>().enabled = false;
		if (selected.gameObject.activeSelf)
			Select(false);
		
		Debugger.Assert(true, "BlockControl.CoMergeCombination : position is null");
		BlockCrash blockCrash = BMPool.GetItem("BlockCrash", transform.parent).GetComponent<BlockCrash>();
		blockCrash.Init(transform.localPosition);
		blockCrash.PlayMoonMergeParticle(0.7f);
		yield return new WaitForSeconds(0.2f);
		
		blockCrash.PlayMove(new Vector3(position.x, position.y, position.z - 0.1f), 0.5f);
		// position is a world position here, unlike the local positions used elsewhere.
		Holoville.HOTween.HOTween.To(transform, 0.5f, "position", position);
		yield return new WaitForSeconds(0.5f);
		
		blockImage.gameObject.SetActive(false);
		LogicalCrashBlock();
	}
	
	/// <summary>
	/// Same as MergeCombination but without particles and without zeroing life.
	/// </summary>
	public void Merge(Vector3 position)
	{
		if (HasOutRange(X, Y)) return;
		Debugger.Assert(true, "BlockControl.Merge : position is null");
		Debugger.Assert(blocks[X, Y] == this);
		TaskManager.StartCoroutine(CoMerge(position));
	}
	
	private IEnumerator CoMerge(Vector3 position)
	{
		blocks[X, Y] = null;
		_x = -1;
		_y = -1;
		GetComponent<Collider>().enabled = false;
		if (selected.gameObject.activeSelf)
			Select(false);
		
		Debugger.Assert(true, "BlockControl.CoMerge : position is null");
		Holoville.HOTween.HOTween.To(transform, 0.5f, "position", position);
		yield return new WaitForSeconds(0.5f);
		
		blockImage.gameObject.SetActive(false);
		LogicalCrashBlock();
	}
	
#endregion
}
