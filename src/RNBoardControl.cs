/*
 * Runs the board of a tap-to-crush puzzle. It loads a level's byte maps into pooled block, layer
 * and teleporter objects, then drives a per-frame state machine in Update: it waits until every
 * block is stable, reads a touch when IDLE, and otherwise steps through drop, sweep, regeneration,
 * penguin collection and shuffle until none of them has work. A touch flood-fills the same-colored
 * group, crushes and scores it and spends one move; groups of five or more merge into item blocks,
 * and item blocks chain through coroutines that share waitTime, accumulationAnimationTime and
 * blockCount for pacing and counting. Setting State to IDLE while all blocks are stable calls
 * BecomeStable, which checks the clear mission and raises the stage events. SetClearMission must
 * run before InitGame, and InitGame before NewGame, because NewGame reads the level data, color
 * bag and spawn counters that InitGame prepares.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using BMCommon;

/// <summary>
/// One board per scene: Awake stores the live instance for Instance, and almost every field below
/// is per-stage state that InitGame and NewGame reset.
/// </summary>
public class RNBoardControl : MonoBehaviour
{
	/// <summary>
	/// Item the next touch applies; NONE means an ordinary touch. SetItemMode sets it and
	/// ActionTouchedBlock switches on it.
	/// </summary>
	public enum ITEM_MODE
	{
		NONE = 0,
		HAMMER,
		ROW_BREAKER,
		COL_BREAKER,
		UFO,
		PAINT,
	}

	/// <summary>
	/// Phase of the board loop. Update does nothing in NONE, ANIMATE and PAUSE, reads touches only
	/// in IDLE, and in every other phase tries the next settle step.
	/// </summary>
	public enum STATE :int
	{
		NONE = 0,
		IDLE,
		POP,
		DROP,
		SWEEP,
		ANIMATE,
		GEN,
		PAUSE,
		SHUFFLE,
		KILL_PENGUIN
	}

	// static ===============================================
	private static RNBoardControl instance;
	/// <summary>
	/// Board set by the most recent Awake; null before any board has woken.
	/// </summary>
	public static RNBoardControl Instance
	{
		get { return instance; }
	}

	// public member variables ==============================
	public int howManyCake;
	public Camera cam;
	public DashBoundBoard bound;
	/// <summary>
	/// BecomeStable resets maxCountAtOnce to 2 on each manager here after every settle.
	/// </summary>
	public List<CakeManager> cakeManagerList = new List<CakeManager>();
	/// <summary>
	/// Cake blocks keyed by cake number; BreakWholeCake runs the destroy effect on every block of
	/// one entry.
	/// </summary>
	public Dictionary<int, RNBlockControl[]> cakeList = new Dictionary<int, RNBlockControl[]>();

	// private member variables =============================
	private const float BLOCK_DROP_SPEED = 0.2f;
	/// <summary>
	/// Seconds between crush waves in CoCrushBlockSpread and between penguins in
	/// CoGetCoinForPenguinEpisode.
	/// </summary>
	private const float BLOCK_CRUSH_SPEED = 0.083f;
	private const float BLOCK_MOVE_SPEED = 0.2f;
	/// <summary>
	/// Used by CoChangeBlockColor: each recolored block scales over BLOCK_SCALE_SPEED, and each
	/// group of blocks is followed by a BLOCK_NEXT_SCALE_SPEED pause.
	/// </summary>
	private const float BLOCK_SCALE_SPEED = 0.266f;
	private const float BLOCK_NEXT_SCALE_SPEED = 0.116f;
	/// <summary>
	/// Points added per remaining move during the clear bonus.
	/// </summary>
	private const int SCORE_FINAL_BONUS_VALUE = 300;
	/// <summary>
	/// ComputeScore gives n*n*weight, plus (n-2)*weight once n passes this count; weight is
	/// SCORE_WEIGHT normally and SCORE_WEIGHT_FOR_BONUS during the clear bonus.
	/// </summary>
	private const int SCORE_BONUS_START_BLOCK_COUNT = 2;
	private const int SCORE_WEIGHT = 12;
	private const int SCORE_WEIGHT_FOR_BONUS = 6;
	/// <summary>
	/// Per spawn block number, moves counted since that blocker last spawned; AddUsedTouchCnt
	/// raises it only while the blocker is below its maxAlive, and SpawnBlocker resets it to 0
	/// after a spawn.
	/// </summary>
	private Dictionary<int, int> touchCountForInterval = new Dictionary<int, int>();
	/// <summary>
	/// Live count per spawnable blocker type, raised by Byte2Board and SpawnBlocker and lowered by
	/// ReduceAliveCount; block numbers 34 and 78 are counted under key 33.
	/// </summary>
	public Dictionary<int, int> aliveCount = new Dictionary<int, int>();
	/// <summary>
	/// How many more of each blocker may still spawn; 9999 stands for a level spawnLimit of -1.
	/// </summary>
	private Dictionary<int, int> remainSpawnCount = new Dictionary<int, int>();
	public HashSet<RNBlockControl> tempNormalBlockSet = new HashSet<RNBlockControl>();
	/// <summary>
	/// HOTween sequence built by MarchingBlocks; OnDisable and StopAllBlockAction kill it.
	/// </summary>
	private Sequence marchingBlks;

	private int stageNum = 1;
	/// <summary>
	/// Blocks crushed by the current item chain; item actions reset it to 0 and ComputeScore and
	/// onCompletePopAnimation receive it when the chain settles.
	/// </summary>
	private int blockCount = 0;
	/// <summary>
	/// Smallest group an ordinary touch may crush; InitGame sets it back to 2 every stage.
	/// </summary>
	private int minCrushBlockCount = 2;
	/// <summary>
	/// True between the stage-start analytics event sent by Byte2Board and the end event sent by
	/// QuitGame, so each is sent once per play.
	/// </summary>
	private bool isStartDwatt = false;
	/// <summary>
	/// While true SetBlockState returns at once, so group hints are not redrawn during a
	/// shining-cube color change.
	/// </summary>
	private bool isAnimationShiningCube = false;
	/// <summary>
	/// True while item chains animate: Update keeps adding to waitTime but does not step the state
	/// machine, and CoWaitAnimationTime waits for it to clear.
	/// </summary>
	public bool isAnimateItem = false;
	/// <summary>
	/// True from the moment penguins are found until the invoke in CoGetCoinForPenguinEpisode
	/// clears it; Update stays idle meanwhile.
	/// </summary>
	private bool isAnimatePenguinCollect = false;
	/// <summary>
	/// Set for the UFO-combo chain; it shortens DropBlocks moves to 0.05s and ReGenerate delays to
	/// 0.15s.
	/// </summary>
	private bool isAnimateItemFast = false;
	/// <summary>
	/// Seconds that have passed while isAnimateItem is true, added in Update; item coroutines
	/// compare it with their planned time to decide how long to wait.
	/// </summary>
	private float waitTime;
	/// <summary>
	/// Planned animation seconds summed by the item coroutines, compared against waitTime and
	/// against a time budget.
	/// </summary>
	private float accumulationAnimationTime;

	/// <summary>
	/// Color indices 0..5 whose weight is not zero, from GetColorIndices; passed to the board
	/// generator in NewGame.
	/// </summary>
	private List<int> colorIndices = new List<int>();
	/// <summary>
	/// Weighted bag of color numbers 1..6 built by GetColorIndices; GetRandomColorIndex reads it in
	/// a cycle.
	/// </summary>
	public int[] regenColors;
	private int regenColorIndex;
	private int regenTotalCount;

	/// <summary>
	/// When false an IDLE board ignores touches while the state machine keeps running.
	/// </summary>
	public bool EnableInput = true;
	/// <summary>
	/// When set, shining cubes alternate between the two colors in simpleShiningCubeColorList
	/// (stored 1-based) instead of drawing from the color bag.
	/// </summary>
	public bool isSimpleShiningCube = false;
	public int[] simpleShiningCubeColorList = new int[2];

	//telePort stage
	public bool isTelePortStage = false;
	/// <summary>
	/// Teleporter numbers per cell, 0 for none; Byte2TelePorter fills both maps and
	/// ResetTeleportList zeroes them.
	/// </summary>
	public int[,] inTelePortMap = new int[RNAccessOption.CELL_X, RNAccessOption.CELL_Y];
	public int[,] outTelePortMap = new int[RNAccessOption.CELL_X, RNAccessOption.CELL_Y];
	/// <summary>
	/// Every pooled teleporter of the stage; ResetTeleportList crushes each one and clears the
	/// list.
	/// </summary>
	public List<TeleportManager> teleportList = new List<TeleportManager>();
	/// <summary>
	/// Teleporter object per cell, sized 9x9 to match the loops in Byte2TelePorter.
	/// </summary>
	public TeleportManager[,] teleportManagerList = new TeleportManager[9, 9];
	/// <summary>
	/// One list of cells per teleport chain, built by SetTeleportLine and read by
	/// GetRemainBlocksForTeleportStage to put chain cells first.
	/// </summary>
	private List<List<TeleportPath>> teleportPathList = new List<List<TeleportPath>>();
	/// <summary>
	/// In two-touch mode (enableOneTouch false) the group highlighted by the first touch; touching
	/// the same group again crushes it.
	/// </summary>
	private CrushBlockSet<RNBlockControl> touchedSet = null;
	// NONE 상태에서 터치할 때 자신의 셋, IDLE, POP 상태 cascade 확인에 필요
	private CrushBlockSet<RNBlockControl> prevCrushSet = null;

	// etc ---------------------------------------------------
	private Data.LevelData levelData;
	/// <summary>
	/// Set once an item-mode touch is applied; a release over empty space while it is false cancels
	/// the chosen item.
	/// </summary>
	private bool isAlreadyUseItem = false;
	private bool isFreezerStage = false;
	/// <summary>
	/// Makes the first RefreshFrozenStar on a freezer stage always spawn a frozen star from the
	/// freezers.
	/// </summary>
	private bool isGameStarted = false;
	/// <summary>
	/// When true the next RefreshFrozenStar does nothing and clears it.
	/// </summary>
	public bool isItemUsed = false;
	public bool isClearFrozenStartStage = false;
	/// <summary>
	/// While true an IDLE board does not read touches.
	/// </summary>
	public bool isMakingIceCream = false;
	/// <summary>
	/// Blocks makers may turn into their product, refilled in random order by
	/// SetNormalBlockQueueMakers before ready makers act.
	/// </summary>
	public Queue<RNBlockControl> normalBlockQueue4Makers = new Queue<RNBlockControl>();
	/// <summary>
	/// OnMakers returns at once while false; the UFO combo clears it and
	/// CoActionTouchedBlockItemFastRoot sets it again when the fast chain ends.
	/// </summary>
	public bool letsMakeIceCream = true;


	// 곰젤리 ===========
	private const int SCORE_BEAR = 1500;
	/// <summary>
	/// Per column, the lowest y whose layer value is not 3, set by Byte2LayeredBoard; -1 when a
	/// column has none. Teleport path code uses it as the column floor.
	/// </summary>
	public int[] bottomRowNumForPenguin = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1 };
	#region public event

	/// <summary>
	/// Raised with the points of each scoring step and the block that scored.
	/// </summary>
	public static event Action<int, RNBlockControl> onComputeScore;
	/// <summary>
	/// Raised with the number of blocks crushed when a pop animation ends.
	/// </summary>
	public static event Action<int> onCompletePopAnimation;
	/// <summary>
	/// Raised with win or loss and, on a loss, the reason.
	/// </summary>
	public static event Action<bool, FAIL_TYPE> onClearStage;
	/// <summary>
	/// Raised from BecomeStable each time the board settles in IDLE.
	/// </summary>
	public static event Action<bool> onBecomeStable;
	/// <summary>
	/// Raised after a touch with the number of blocks counted so far.
	/// </summary>
	public static event Action<int> onTouchedBlock;
	/// <summary>
	/// Raised with stage number, final score and star count when the clear bonus finishes.
	/// </summary>
	public static event Action<int, int, int> onCompleteClearBonus;

	#endregion
	// Methods --------------------------------------------
	private void Awake()
	{
		// A later Awake replaces the stored board.
		instance = this;
	}

	public int StageNum
	{
		get { return stageNum; }
		set { stageNum = value; }
	}

	public int StageScore
	{
		get { return stageScore; }
		set { stageScore = value; }
	}

	public float StateElpSec
	{
		get { return stateElpSec; }
		set { stateElpSec = value; }
	}

	/// <summary>
	/// Horizontal center of the used columns in cell units, set by ChangeBoard.
	/// </summary>
	public float CenterX
	{
		get;
		private set;
	}

	public int GeneratorTouchCnt
	{
		get { return generatorTouchCnt; }
	}

	public int MinCrushBlockCount
	{
		get { return minCrushBlockCount; }
		set { minCrushBlockCount = value; }
	}


	/// <summary>
	/// Total points of the stage, raised by ComputeScore and the clear bonus and pushed to
	/// clearMission.UpdateScore each time.
	/// </summary>
	private int stageScore;
	private float stateElpSec;			// 한 상태에 머무는 기간을 측정하여 상태와 관련된 중요한 처리 시간 체크.
	private int generatorTouchCnt;		// 터치에 상관없는 Generator일 경우에 보통 Generator 터치수를 넣어준다. 

	/// <summary>
	/// Update copies State here each frame so the inspector shows the current phase.
	/// </summary>
	[SerializeField]
	private STATE showMyStaus;
	
	/// <summary>
	/// Coroutines that write this field directly, such as when entering ANIMATE, bypass the setter
	/// and never trigger BecomeStable.
	/// </summary>
	private STATE state;
	public STATE State
	{
		get { return state; }
		// Repeated writes of the same value return early, so Update setting IDLE every frame calls
		// BecomeStable only once per entry into IDLE, and only if every block is stable at that
		// moment.
		set
		{
			if (value == state)
				return;
			state = value;
			if (state == STATE.IDLE && RNBlockControl.IsAllBlockStable)
				BecomeStable(true);
		}
	}

	/// <summary>
	/// True while prevCrushSet still holds blocks of a crush in progress; CoMergeBlock and
	/// CoCrushBlockSpread remove them as they go.
	/// </summary>
	public bool IsCrusing
	{
		get { return prevCrushSet != null && prevCrushSet.Count > 0; }
	}

	/// <summary>
	/// Move limit of the stage, 0 when the level uses a time limit instead.
	/// </summary>
	public int touchLimit;
	public float timeLimit;

	/// <summary>
	/// Moves left. A touch lowers it by one but never below 0.
	/// </summary>
	private int touchCount;	// 상용 0 - level 을 통하여 적절한 값이 세팅.
	public int TouchCnt
	{
		get { return touchCount; }
		// Each write is pushed to clearMission so the move display follows the value.
		set
		{
			touchCount = value;
			if (clearMission != null)
				clearMission.SetMoveCount(touchCount);
		}
	}

	/// <summary>
	/// Moves spent this stage; BecomeStable only checks for a clear after at least one.
	/// </summary>
	public int UsedTouchCnt
	{
		get;
		set;
	}

	/// <summary>
	/// Six counters, allocated fresh by InitGame.
	/// </summary>
	public int[] usedItems;

	/// <summary>
	/// Counts one spent move and, for every spawnable blocker still below its maxAlive, one more
	/// move toward its spawn interval. Example: a blocker with maxAlive 3 and 3 alive does not
	/// advance, so it will not spawn again until one is destroyed.
	/// </summary>
	void AddUsedTouchCnt()
	{
		UsedTouchCnt++;
		if (levelData.blockerSpawnDataArray != null)
		{
			foreach (var spawnData in levelData.blockerSpawnDataArray)
			{
				var blockerType = spawnData.BlockNum;
				// 34 and 78 share the alive count under 33 but keep their own interval counters,
				// indexed by the original number below.
				if (spawnData.BlockNum == 34 || spawnData.BlockNum == 78)
					blockerType = 33;
				if (spawnData.maxAlive > aliveCount[blockerType])
					touchCountForInterval[spawnData.BlockNum]++;
			}
		}
	}



	/// <summary>
	/// ContinueFromFail uses this to grant 5 extra moves.
	/// </summary>
	public void AddTouchCnt(int plusCount)
	{
		TouchCnt += plusCount;
	}

	int needScore;
	int hardCnt;
	/// <summary>
	/// Last TouchCnt seen by AnimationAurora, so aurora effects run once per move.
	/// </summary>
	int prevTouchCnt;
	/// <summary>
	/// Frozen-star count remembered by RefreshFrozenStar to tell whether stars were destroyed since
	/// the last check.
	/// </summary>
	int prevFrozenStarCount;
	RNClearMission clearMission;


	/// <summary>
	/// Per-frame loop: nothing happens in NONE, ANIMATE or PAUSE, or until every block is stable
	/// and no item or penguin animation runs; then IDLE reads touches and any other phase tries the
	/// settle steps in order.
	/// </summary>
	void Update()
	{
		showMyStaus = State;
		// Counted before the early returns so item pacing sees real time even while the board is
		// in ANIMATE.
		if (isAnimateItem)
			waitTime += Time.deltaTime;
		
		if (State == STATE.NONE)
			return;
		if (State == STATE.ANIMATE)
			return;
		
		if (State == STATE.PAUSE)
			return;
		// Time in the current phase; actions reset it to 0 when they start something.
		stateElpSec += Time.deltaTime;
		// Blocks still moving or animating keep the board in its current phase.
		if (!RNBlockControl.IsAllBlockStable)
			return;
		if (isAnimateItem)
			return;
		if (isAnimatePenguinCollect)
			return;
		if (State == STATE.IDLE)
		{	
			if(isMakingIceCream)
				return;
			if (EnableInput)
				TouchBlock();
			// Clearing this every idle frame lets the next DropBlocksTeleportStage run one pass.
			isTeleporting=false;
		}
		else
		{
			// The first step that reports work sets the phase and the loop waits for blocks to
			// settle again; only when drop, sweep, regeneration, penguin collection and shuffle
			// all report nothing does the board return to IDLE, which triggers BecomeStable.
			if (DropBlocks())
				State = STATE.DROP;
			else if (SweepBlocks())
				State = STATE.SWEEP;
			else if (ReGenerate())
				State = STATE.GEN;
			else if (GetCoinForPenguinEpisode())
			{
				isAnimatePenguinCollect = true;
				State = STATE.KILL_PENGUIN;
			}
			else if (CheckMatchAbleAndShuffle())
				State = STATE.SHUFFLE;
			else 
				State = STATE.IDLE;
		}
	}

	/// <summary>
	/// Drops the in-progress crush set and stops the marching animation so nothing from this board
	/// keeps running while it is disabled.
	/// </summary>
	void OnDisable()
	{
		prevCrushSet = null;
		if (marchingBlks != null)
			HOTween.Kill(marchingBlks);
	}

	#region item mode
	public bool isTeleporting = false;
	/// <summary>
	/// Why a stage was lost: MOVE_COUNT when moves ran out, MOVEBOMB when a move bomb exploded.
	/// ContinueFromFail handles each.
	/// </summary>
	public enum FAIL_TYPE
	{
		NONE = 0,
		MOVE_COUNT,
		MOVEBOMB,
	};
	public RNBoardControl.ITEM_MODE itemMode;
	public RNBoardControl.ITEM_MODE ItemMode { get { return itemMode; } }
	
	#endregion

	#region init
	/// <summary>
	/// 일단 call 받았던 부분만 처리한다
	/// </summary>
	public void SetClearMission(RNClearMission _clearMission)
	{
		// Must be set before InitGame, which calls Reset and Setup on it; TouchCnt and all mission
		// updates go through it.
		Debugger.Assert(_clearMission != null, "BoardControl.SetClearMission : clearMission is null");
		this.clearMission = _clearMission;
	}

	/// <summary>
	/// Returns the next color number from the regenColors bag and advances the cursor, wrapping to
	/// the start. A value equal to except is skipped. Example: bag [2,5] at cursor 0 with except 2
	/// reads 2, skips it, returns 5 and leaves the cursor at 0.
	/// </summary>
	public int GetRandomColorIndex(int except = -1)
	{
		if (regenColorIndex >= regenTotalCount)
		{
			regenColorIndex = 0;
		}

		int returnValue = -1;
		do
		{
			returnValue = regenColors[regenColorIndex++ ];

			if (regenColorIndex >= regenTotalCount)
			{
				regenColorIndex = 0;
			}

		} while (returnValue == except);
		return returnValue ;
	}

	/// <summary>
	/// Builds the weighted color bag for the stage. After more than 4 straight failures the easy
	/// weights are used when the level has them; with no table every color gets 20. Colors with
	/// weight 0 are dropped from the returned indices. Example: blue 30, red 0, the rest 20 gives
	/// 110 slots, indices {0,2,3,4,5}, and 30 entries of color 1.
	/// </summary>
	List<int> GetColorIndices()
	{
		Debugger.Assert(levelData != null, "RNBoardControl::GetColorIndices _ levelData is null");
		List<int> probability = null;
		if (levelData.StraightFailCount > 4)
		{
			if (levelData.easyRegenProbability != null)
			{
				probability = new List<int> { levelData.easyRegenProbability.blue, levelData.easyRegenProbability.red, levelData.easyRegenProbability.purple, levelData.easyRegenProbability.yellow, levelData.easyRegenProbability.green, levelData.easyRegenProbability.orange };
			}
			else if (levelData.normalRegenProbability != null)
			{
				probability = new List<int> { levelData.normalRegenProbability.blue, levelData.normalRegenProbability.red, levelData.normalRegenProbability.purple, levelData.normalRegenProbability.yellow, levelData.normalRegenProbability.green, levelData.normalRegenProbability.orange };
			}
		}
		else
		{
			if (levelData.normalRegenProbability != null)
			{
				probability = new List<int> { levelData.normalRegenProbability.blue, levelData.normalRegenProbability.red, levelData.normalRegenProbability.purple, levelData.normalRegenProbability.yellow, levelData.normalRegenProbability.green, levelData.normalRegenProbability.orange };
			}
		}

		if (probability == null)
		{
			probability = new List<int> { 20, 20, 20, 20, 20, 20 };
		}
		List<int> indices = new List<int> { 0, 1, 2, 3, 4, 5 };

		regenTotalCount = 0;
		for (int i = 0; i < probability.Count; ++i)
		{
			// A zero-weight color is removed from indices but adds nothing to the total, so it
			// never reaches the bag.
			if (probability[i] == 0)
				indices.Remove(i);
			regenTotalCount += probability[i];
		}

		regenColorIndex = 0;
		regenColors = new int[regenTotalCount];
		int count = 0;
		int index = 0;
		// The callback is handed slot numbers from 0 to regenTotalCount-1 and fills each with the
		// current color, moving to the next color after that color's weight in entries; slot order
		// comes from ExecuteForEachRandomIndex, which mixes the colors through the bag.
		BMTool.ExecuteForEachRandomIndex(0, regenTotalCount - 1, (i) =>
		{
			if (probability[indices[index]] <= count)
			{
				++index;
				count = 0;
			}

			regenColors[i] = indices[index] + 1;//'RNAccessOption.BLOCK_COLOR index는 none이 0이기 때문에 1을 더한다
			++count;

			return true;
		});

		return indices;
	}

	/// <summary>
	/// Resets all per-stage state from the level data: counters, spawn bookkeeping, mission,
	/// limits, color bag and shining-cube colors. The board objects themselves are built later by
	/// NewGame.
	/// </summary>
	public void InitGame(RNPlaySceneHandler.PLAY_CONDITION condition, Data.LevelData lvData)
	{
		Debugger.Assert(true, "RNBoardControl.InitGame : condition is null");

		Scene.Unlock();
		cakeList.Clear();
		cakeManagerList.Clear();
		howManyCake = 0;
		isMakingIceCream = false;
		isClearFrozenStartStage = false;
		MinCrushBlockCount = 2;
		// NONE keeps Update idle until gameplay later sets another phase.
		State = STATE.NONE;
		itemMode = RNBoardControl.ITEM_MODE.NONE;
		// Releases blocks, layers and teleporters left from the previous stage before the new
		// level data is used.
		ResetBoard();
		RNBlockControl.SetInitBlockCount();
		touchLimit = 0;
		timeLimit = 0f;
		endStage = false;

		isAnimateItem = false;
		isAnimatePenguinCollect = false;
		isAnimateItemFast = false;
		isTelePortStage = false;
		levelData = lvData;
		isAlreadyUseItem = false;
		touchCountForInterval.Clear();
		aliveCount.Clear();
		remainSpawnCount.Clear();

		//곰  ===================
		for(int i=0; i < bottomRowNumForPenguin.Length;i++)
		{
			bottomRowNumForPenguin[i] = -1;
		}

		if (levelData.blockerSpawnDataArray != null)
		{
			foreach (var spawnData in levelData.blockerSpawnDataArray)
			{
				// The multi-color conversion is written back into the level's spawn data, so every
				// later lookup by BlockNum, here and in ReGenerate, uses the converted number.
				if (spawnData.allowMultiColor)
					spawnData.BlockNum = RNBlockControl.ConvertBlockTypeForMultiColor(spawnData.BlockNum);
				touchCountForInterval[spawnData.BlockNum] = 0;
				if (spawnData.BlockNum== 34 || spawnData.BlockNum == 78)
					aliveCount[33] = 0;
				else
					aliveCount[spawnData.BlockNum] = 0;
			}
		}

		//식별용 변수
		stageNum = levelData.stage;
		//목표 초기화
		stageScore = 0;
		// Reset then Setup with the new level, so GetClearCondition below sees this stage's goals.
		clearMission.Reset();
		clearMission.Setup(levelData);

		Data.LimitCondition limitCondition = levelData.limitCondition;

		if (levelData.blockerSpawnDataArray != null)
		{
			foreach (var spawnData in levelData.blockerSpawnDataArray)
			{
				// With limitIsGoal the spawn limit is the mission count for that block when the
				// mission has one, else the level's spawnLimit.
				if(spawnData.limitIsGoal)
				{
					var goal = clearMission.GetClearCondition(spawnData.BlockNum);
					if (goal != null)
						remainSpawnCount[spawnData.BlockNum] = goal.Count;
					else
						remainSpawnCount[spawnData.BlockNum] = spawnData.spawnLimit;
				}
				else
				{
					if (spawnData.spawnLimit == -1)
						remainSpawnCount[spawnData.BlockNum] = 9999;
					else
						remainSpawnCount[spawnData.BlockNum] = spawnData.spawnLimit;
				}
			}
		}

		UsedTouchCnt = 0;
		usedItems = new int[6];

		// When both limits are set only the move limit is used.
		if (limitCondition.touchLimit > 0)
		{
			touchLimit = limitCondition.touchLimit;
			this.TouchCnt = touchLimit;
		}
		else if (limitCondition.timeLimit > 0)
		{
			timeLimit = limitCondition.timeLimit;
		}

		// Runs after levelData is assigned so the bag uses this level's weights and fail count.
		colorIndices = GetColorIndices();

		isSimpleShiningCube = levelData.isSimpleShiningCube;
		// Level colors are 0-based; adding 1 gives block color numbers, where 0 means no color.
		simpleShiningCubeColorList[0] = levelData.simpleShiningCubeColorList[0] + 1;
		simpleShiningCubeColorList[1] = levelData.simpleShiningCubeColorList[1] + 1;

	}

	/// <summary>
	/// Builds the board for the stage: the blocker map supplies fixed cells, cells marked 0 get a
	/// generated color, cells marked 7 become empty, and the layer, life and teleporter maps are
	/// laid on top. The result is saved as the stage's baked layout before objects are created.
	/// </summary>
	public void NewGame(bool isContinue = false)
	{
		// Hidden until Byte2LayeredBoard has placed it over the new layout.
		bound.gameObject.SetActive(false);

		byte[] boardBlocks = null;
		byte[] layeredBlocks = null;
		byte[] board = null;
		byte[] blockLifes = null;
		byte[] inTelePorters = null;
		byte[] outTelePorters = null;
		// Cleared before the board is rebuilt; isFreezerStage below reads the freezer list after
		// Byte2Board.
		RNBlockControl.frozenstars.Clear();
		RNBlockControl.freezers.Clear();
		RNBlockControl.makers.Clear();
		ResetBoard();


		int length;
		Data.CreateCondition createCondition = levelData.createCondition;
		boardBlocks = levelData.blocker.mapData;

		length = boardBlocks.Length;
		board = new byte[length];

		// With a touch value of 0 each default cell draws from the weighted color bag; otherwise
		// RNGenerator.Make builds the colors from the allowed indices and that value.
		if (createCondition.touch == 0)
		{
			for (int i = 0; i < length; ++i)
			{
				if (boardBlocks[i] == 0) //default
				{
					board[i] = (byte)this.GetRandomColorIndex(-1);
				}
				else if (boardBlocks[i] == 7)
				{
					board[i] = 0;
				}
				else
				{
					board[i] = boardBlocks[i];
				}
			}
		}
		else
		{
			byte[] generatedArray = null;

			generatedArray = RNGenerator.Make(colorIndices.ToArray(), createCondition.touch, false);

			for (int i = 0; i < length; ++i)
			{
				if (boardBlocks[i] == 0) //default
				{
					board[i] = generatedArray[i];
				}
				else if (boardBlocks[i] == 7)
				{
					board[i] = 0;
				}
				else
				{
					board[i] = boardBlocks[i];
				}
			}
		}

		layeredBlocks = levelData.layer.mapData;
		blockLifes = levelData.blockerLife.mapData;
		inTelePorters = levelData.inTelePorterMap.mapData;
		outTelePorters = levelData.outTelePorterMap.mapData;
		// Changes board in place, clearing cells under layer value 3, before it is saved and
		// built.
		this.ChangeBoard(board, layeredBlocks);

		SaveInitBakedBlocks(board, layeredBlocks, blockLifes);

		UsedTouchCnt = 0;
		StageScore = 0;
		// Byte2Board raises aliveCount and lowers remainSpawnCount for blockers already on the
		// map, so it must follow InitGame's spawn setup.
		Byte2Board(board, blockLifes);
		Byte2LayeredBoard(layeredBlocks);

		// Teleporters are built only when the in-teleporter map has a nonzero entry.
		if (isNotEmptyByteArray(inTelePorters))
			Byte2TelePorter(inTelePorters, outTelePorters);

		if (RNBlockControl.freezers.Count == 0)
			isFreezerStage = false;
		else
			isFreezerStage = true;
		// Baseline for RefreshFrozenStar's comparison.
		prevFrozenStarCount = RNBlockControl.frozenstars.Count;
		isMakingIceCream = false;
	}
	/// <summary>
	/// True when at least one byte is not 0; an empty array gives false.
	/// </summary>
	private bool isNotEmptyByteArray(byte[] list)
	{
		for (int i = 0; i < list.Length; i++)
			if (list[i] != 0)
				return true;
		return false;
	}
	
	/// <summary>
	/// Clears every block in a cell whose layer value is 3 and computes CenterX from the columns
	/// that keep any other layer value. Example: columns 1 to 7 in use gives (7+1)*0.5+0.5 = 4.5;
	/// with no column in use minX stays 0 and maxX stays the last column.
	/// </summary>
	private void ChangeBoard(byte[] blocks, byte[] layeredBlocks)
	{
		if (layeredBlocks == null)
			return;
		
		int columnCount = RNAccessOption.CELL_X;
		bool[] layerFilled = new bool[columnCount];
		for (int i = 0; i < columnCount; i++)
		{
			layerFilled[i] = false;
		}
		
		for (int i = 0, cnt = layeredBlocks.Length; i < cnt; i++)
		{
			if (layeredBlocks[i] == 3)
			{
				blocks[i] = 0;
			}
			else
			{
				// The cell index divided by the column count picks the column this cell belongs
				// to.
				layerFilled[i / columnCount] = true;
			}
		}

		int minX = 0;		
		for (int x = 0; x < columnCount; x++)
		{
			if (layerFilled[x])
			{
				minX = x;
				break;
			}
		}

		int maxX = columnCount - 1;
		// Searching from the right stops at minX, so maxX is never left of minX.
		for (int x = maxX; x >= minX; x--)
		{
			if (layerFilled[x])
			{
				maxX = x;
				break;
			}
		}
		
		CenterX = (maxX + minX) * 0.5f + 0.5f;	
	}

	/// <summary>
	/// Sends the stage-end analytics event once per start: a win with stars reports the star count,
	/// anything else reports -1. Then stops the state machine.
	/// </summary>
	public void QuitGame(bool isSuccess, int starCount = -1)
	{
		if (isStartDwatt)
		{
			if (isSuccess && starCount > 0)
			{
				DWATTHelper.endStageEvent(true, starCount);
				SendLevelQualityLog(true);
			}
			else
			{
				DWATTHelper.endStageEvent(isSuccess, -1);
				SendLevelQualityLog(isSuccess);
			}
			isStartDwatt = false;
		}

		State = STATE.NONE;
		stateElpSec = 0;
	}

	/// <summary>
	/// Lays out blocks from a map whose index is x*CELL_Y + y. A 0 returns any block at that cell
	/// to the pool; any other value reuses the cell's block or takes one from the pool, resets it
	/// and initializes it with the value and its life (0 without a life map). Blockers placed here
	/// count as alive and as already spawned.
	/// </summary>
	public void Byte2Board(byte[] board, byte[] lifes)
	{
		int index = 0;
		for (int x = 0; x < RNAccessOption.CELL_X; x++)
		{
			for (int y = 0; y < RNAccessOption.CELL_Y; y++)
			{
				byte value = board[index];
				RNBlockControl bc = RNBlockControl.Get(x, y);
				
				if (value == 0)
				{
					if (bc != null)
						BMPool.Abandon(bc.gameObject);
				}
				else
				{
					if (bc == null)
					{
						GameObject go = BMPool.GetItem("RNBlock", transform);
						go.name = "RNBLOCK_" + index;
						bc = go.GetComponent<RNBlockControl>();
					}
					bc.Reset();

					var blockType = value;
					// 34 and 78 are counted alive under 33, while the remaining spawn count is
					// lowered under the original value.
					if (blockType == 34 || blockType == 78)
						blockType = 33;
					
					if (aliveCount.ContainsKey(blockType))
					{
						aliveCount[blockType]++;
						if (remainSpawnCount.ContainsKey(value))
							remainSpawnCount[value]--;
					}
					else
					{
						// A number not tracked directly is tried in its multi-color converted
						// form, and both counters use the converted number.
						var convertBlockNum = RNBlockControl.ConvertBlockTypeForMultiColor(value);
						if (aliveCount.ContainsKey(convertBlockNum))
						{
							aliveCount[convertBlockNum]++;
							if (remainSpawnCount.ContainsKey(convertBlockNum))
								remainSpawnCount[convertBlockNum]--;
						}
					}
					
					if (lifes == null)
						bc.Init(x, y, value, 0);
					else
						bc.Init(x, y, value, lifes[index]);
				}
				index++;
			}
		}

		if (!isStartDwatt) 
		{
			// The start event is sent only on the first build of a play; QuitGame clears the flag.
			DWATTHelper.startStageEvent(string.Format("Crush_{0}", StageNum));
		}
		isStartDwatt = true;
	}

	/// <summary>
	/// Lays out layer blocks with the same x*CELL_Y + y index as Byte2Board. Every cell whose value
	/// is not 3 is part of the playfield outline, and the first such y in each column, scanning y
	/// upward from 0, becomes that column's floor. A value of 0 has no layer object but still
	/// counts as playfield.
	/// </summary>
	public void Byte2LayeredBoard(byte[] board)
	{
		int index = 0;
		List<Point> aliveBoard = new List<Point>();
		for (int x = 0; x < RNAccessOption.CELL_X; x++)
		{
			for (int y = 0; y < RNAccessOption.CELL_Y; y++)
			{
				byte value = board[index++];
				RNLayeredBlockControl bc = RNLayeredBlockControl.Get(x, y);

				//display bottomRow
				if(bottomRowNumForPenguin[x] ==-1 && value != 3)
					bottomRowNumForPenguin[x]=y;

				if(value!=3)
					aliveBoard.Add(new Point(x,y));
				
				if (value == 0)
				{
					if (bc != null)
						BMPool.Abandon(bc.gameObject);
				}
				else
				{
					if (bc == null)
					{
						GameObject go = BMPool.GetItem("RNLayeredBlock", transform);
						go.name = "RNLAYERED_BLOCK_" + index;
						bc = go.GetComponent<RNLayeredBlockControl>();
					}
					bc.Reset();
					bc.Init(x, y, value);
				}
			}
		}
		
		bound.gameObject.SetActive(true);
		
		Vector3 localPos = Vector3.zero;
		// The outline is shifted half a cell right and about half a cell up before the cell
		// positions are handed to it.
		localPos.y += RNAccessOption.CELL_SCALE * 0.5f - 0.02f;
		localPos.x += RNAccessOption.CELL_SCALE * 0.5f;
		
		bound.blockScale = RNAccessOption.CELL_SCALE;
		bound.transform.localPosition = localPos;
		
		bound.SetBlockPositions(aliveBoard.ToArray());
	}

	/// <summary>
	/// Reads both teleporter maps with index x*9 + y, creates a pooled teleporter for each cell
	/// that has an in or out number, then builds the teleport paths.
	/// </summary>
	private void Byte2TelePorter(byte[] inTelePorters, byte[] outTelePorters)
	{
		Debug.Log("________ 텔레포트 있는 맵 _________");
		isTelePortStage = true;
		int index = 0;
		for(int x = 0; x < 9; x++)
		{
			for(int y = 0; y < 9; y++)
			{
				inTelePortMap[x, y] = inTelePorters[index];
				outTelePortMap[x, y] = outTelePorters[index];
				
				if (inTelePorters[index] != 0 || outTelePorters[index] != 0)
				{
					GameObject go = BMPool.GetItem("Teleport", transform);
					go.name = "Teleport_" + index;
					go.GetComponent<TeleportManager>().Init(inTelePorters[index], outTelePorters[index], x, y);
					teleportList.Add(go.GetComponent<TeleportManager>());
					teleportManagerList[x, y] = go.GetComponent<TeleportManager>();
				}
				
				index++;
			}
		}

		SetTeleportLine();
	}
	
	/// <summary>
	/// Returns the current blocks as [block numbers, lives] in the same x*CELL_Y + y order
	/// Byte2Board reads, so the result can be fed back. Lives are kept only for blockers; empty
	/// cells are 0.
	/// </summary>
	public object[] Board2Byte()
	{
		int idx = 0;
		object[] _result = new object[2];
		byte[] _board = new byte[RNAccessOption.CELL_X * RNAccessOption.CELL_Y];
		byte[] _lifes = new byte[RNAccessOption.CELL_X * RNAccessOption.CELL_Y];

		for (int x = 0; x < RNAccessOption.CELL_X; x++)
		{
			for (int y = 0; y < RNAccessOption.CELL_Y; y++)
			{
				RNBlockControl bc = RNBlockControl.Get(x, y);
				if (bc != null)
				{
					_board[idx] = (byte)bc.BlockNum;
					if (bc.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER)
						_lifes[idx] = (byte)bc.Life;
					else
						_lifes[idx] = 0;
				}
				else
				{
					_board[idx] = 0;
					_lifes[idx] = 0;
				}
				idx++;
			}
		}
		
		_result[0] = _board;
		_result[1] = _lifes;

		return _result;
	}
	
	/// <summary>
	/// Returns the layer block numbers in the same order, 0 where a cell has no layer.
	/// </summary>
	public byte[] LayeredBoard2Byte()
	{
		int idx = 0;
		byte[] _board = new byte[RNAccessOption.CELL_X * RNAccessOption.CELL_Y];

		for (int x = 0; x < RNAccessOption.CELL_X; x++)
		{
			for (int y = 0; y < RNAccessOption.CELL_Y; y++)
			{
				RNLayeredBlockControl bc = RNLayeredBlockControl.Get(x, y);
				
				if (bc != null)
					_board[idx] = (byte)bc.BlockNum;
				else
					_board[idx] = 0;

				idx++;
			}
		}
		
		return _board;
	}

	/// <summary>
	/// Returns an all-zero map of the board's size.
	/// </summary>
	public byte[] Board2Zero()
	{
		int idx = 0;
		byte[] _board = new byte[RNAccessOption.CELL_X * RNAccessOption.CELL_Y];
		
		for (int x = 0; x < RNAccessOption.CELL_X; x++)
		{
			for (int y = 0; y < RNAccessOption.CELL_Y; y++)
			{
				_board[idx] = 0;
				idx++;
			}
		}
		
		return _board;
	}
	#endregion init

	#region 실행부

	/// <summary>
	/// Recolors the given blocks in an order from ExecuteForEachRandomIndex, which the callback
	/// fills until there is one index per block. With zero or one block the order is just [0]; with
	/// zero blocks the coroutine recolors nothing.
	/// </summary>
	public void ChangeRemainBlockColor(List<RNBlockControl> remainBlocks)
	{
		CrushBlockSet<RNBlockControl> _blockSet = new CrushBlockSet<RNBlockControl>();
		for (int i = 0; i < remainBlocks.Count; i++)
		{
			_blockSet.Add(remainBlocks[i]);
		}
		int[] randomCrushIndex = null;

		if (remainBlocks.Count >= 1)
			randomCrushIndex = new int[remainBlocks.Count];
		else
			randomCrushIndex = new int[1];

		if (remainBlocks.Count > 1)
		{
			int idx = 0;
			BMTool.ExecuteForEachRandomIndex(0, remainBlocks.Count - 1, (index) =>
			{
				randomCrushIndex[idx++] = index;
				if (idx < remainBlocks.Count)
					return true;
				else
					return false;
			});
		}
		else
		{
			randomCrushIndex[0] = 0;
		}

		if (_blockSet != null)
		{
			StartCoroutine(CoChangeBlockColor(_blockSet, randomCrushIndex, 0.3f));
			// Resets the phase timer as the recolor starts.
			stateElpSec = 0;
		}
	}

	/// <summary>
	/// Same as the list overload, applied to every block on the board.
	/// </summary>
	public void ChangeRemainBlockColor()
	{
		List<RNBlockControl> remainBlocks = GetRemainBlocks();
		CrushBlockSet<RNBlockControl> _blockSet = new CrushBlockSet<RNBlockControl>();
		for (int i = 0; i < remainBlocks.Count; i++)
		{
			_blockSet.Add(remainBlocks[i]);
		}
		int[] randomCrushIndex = null;

		if (remainBlocks.Count >= 1)
			randomCrushIndex = new int[remainBlocks.Count];
		else
			randomCrushIndex = new int[1];

		if (remainBlocks.Count > 1)
		{
			int idx = 0;
			BMTool.ExecuteForEachRandomIndex(0, remainBlocks.Count - 1, (index) =>
			{
				randomCrushIndex[idx++] = index;
				if (idx < remainBlocks.Count)
					return true;
				else
					return false;
			});
		}
		else
		{
			randomCrushIndex[0] = 0;
		}

		if (_blockSet != null)
		{
			StartCoroutine(CoChangeBlockColor(_blockSet, randomCrushIndex, 0.3f));
			stateElpSec = 0;
		}
	}

	/// <summary>
	/// Picking an item clears isAlreadyUseItem so a release off the board can still cancel it.
	/// </summary>
	public void SetItemMode(ITEM_MODE _itemMode)
	{
		Debugger.Assert(true, "BoardControl.SetItemMode : itemMode is null");

		if (_itemMode != ITEM_MODE.NONE)
			isAlreadyUseItem = false;

		itemMode = _itemMode;
	}

	public void LoadGame(bool isTutorial)
	{
	}

	/// <summary>
	/// Polls the mouse each idle frame. A press over a block dispatches on its type; a release over
	/// empty space cancels an item that has not been applied. Independently, it may add an ambient
	/// shine effect.
	/// </summary>
	void TouchBlock()
	{
		RNBlockControl _bc = null;

		Vector3 pos = Input.mousePosition;

		RaycastHit hit;


		Ray ray = cam.ScreenPointToRay(pos);

		if (Physics.Raycast(ray, out hit))
		{
			_bc = hit.collider.gameObject.GetComponent<RNBlockControl>();
		}

		// Only the frame of the press acts; holding the button does nothing further.
		if (_bc != null && Input.GetMouseButtonDown(0))
		{
			isAnimationShiningCube = false;
			clearMission.ResetLastCrush();
			if (_bc.BlockType == RNBlockControl.BLOCK_TYPE.BLOCK)
			{
				ActionTouchedBlock(_bc);
			}
			else if (_bc.BlockType == RNBlockControl.BLOCK_TYPE.ITEM)
			{
				ActionTouchedBlockItem(_bc);
			}
			else if (_bc.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER)
			{
				// Any blocker can be targeted by the hammer, breakers or UFO; without those, only
				// colored blockers other than stardust, ice-cream beads and cakes act like blocks.
				// Otherwise a blocker damaged by neighbors just shakes.
				if (itemMode == ITEM_MODE.HAMMER ||
					itemMode == ITEM_MODE.ROW_BREAKER ||
					itemMode == ITEM_MODE.COL_BREAKER ||
					itemMode == ITEM_MODE.UFO ||
					_bc.ColorType > 0 && _bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.STARDUST &&
					_bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.BEADS_ICECREAM &&
					_bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.CAKE &&
					_bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.COLOR_CAKE)
				{
					ActionTouchedBlock(_bc);
				}
				else if (_bc.IsDamagedByNeighbor)
				{
					_bc.AnimationNotMove(true);
				}

			}
			else if (_bc.BlockType == RNBlockControl.BLOCK_TYPE.COMBINATION)
			{
				ActionTouchedBlockCombination(_bc);
			}
		}
		else if (_bc == null && Input.GetMouseButtonUp(0))
		{
			if (itemMode != ITEM_MODE.NONE && !isAlreadyUseItem)
			{
				Scene.SendMessage<RNPlaySceneHandler>("OnCancleItemUse", itemMode);
			}
		}

		// While fewer than 3 shine effects exist, each frame has a 20% chance to put one on a
		// random plain block, offset 0.37 cell left and up and 1 unit toward the camera.
		if (BlockShine.Count < 3 && UnityEngine.Random.value < 0.2f)
		{
			int x = UnityEngine.Random.Range(0 , RNAccessOption.CELL_X);
			int y = UnityEngine.Random.Range(0 , RNAccessOption.CELL_Y);

			_bc = RNBlockControl.Get(x, y);
			if (_bc != null && _bc.BlockType == RNBlockControl.BLOCK_TYPE.BLOCK)
			{
				GameObject item = BMPool.GetItem("BlockShine", null);
				pos = _bc.transform.position - new Vector3(RNAccessOption.CELL_SCALE * 0.37f, -RNAccessOption.CELL_SCALE * 0.37f, 1);
				item.transform.position = pos;
			}
		}
	}

	#endregion RoyalNongNongActions

	#region Item_Action

	/// <summary>
	/// Decides the combo for a touched group of connected items. It counts shooting stars in [0],
	/// bigbangs in [1] and UFOs in [2], and moves bc to the last UFO when there is one. Targets by
	/// priority: two UFOs hit every block, a UFO with any other item hits every block of the UFO's
	/// color, two bigbangs a 7x7 square, bigbang with star a three-wide cross, two stars the full
	/// row and column. Anything else gives an empty list.
	/// </summary>
	List<RNBlockControl> GetMatchedBlocksByItems(ref int[] aItemCount, List<RNBlockControl> itemSet, ref RNBlockControl bc)
	{
		int ufoColor = 0;
		RNBlockControl origin = bc;
		for (int i = 0, count = itemSet.Count; i < count; i++)
		{
			if (itemSet[i].BlockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL ||
				itemSet[i].BlockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW)
			{
				aItemCount[0]++;
			}
			else if (itemSet[i].BlockItem == RNBlockControl.BLOCK_ITEM.BIGBANG)
			{
				aItemCount[1]++;
			}
			else if (itemSet[i].BlockItem == RNBlockControl.BLOCK_ITEM.UFO)
			{
				ufoColor = itemSet[i].ColorType;
				origin = itemSet[i];
				aItemCount[2]++;
			}
		}
		bc = origin;
		List<RNBlockControl> madeItemList = new List<RNBlockControl>();
		if (aItemCount[2] >= 2)
		{
			madeItemList = GetRemainBlocks(true);
			// Removing then adding moves the origin to the end so it is crushed last.
			madeItemList.Remove(bc);
			madeItemList.Add(bc);
		}
		else if ((aItemCount[2] > 0) && ((aItemCount[1] > 0) || (aItemCount[0] > 0)))
		{
			madeItemList = MatchedBlockByColor(ufoColor);
			madeItemList.Remove(bc);
			madeItemList.Add(bc);
		}
		else if (aItemCount[1] >= 2)
		{
			madeItemList = GetNeighboringBlocks(bc, 3).ToList();
		}
		else if (aItemCount[1] > 0 && aItemCount[0] > 0)
		{
			madeItemList = GetBlocksByShootingstarAndBigbang(bc);
		}
		else if (aItemCount[0] >= 2)
		{
			madeItemList = GetBlocksByShootingstarItem(bc);
		}

		return madeItemList;
	}

	/// <summary>
	/// Targets of one item fired alone, and how many blocks share one pacing step: column or row
	/// star 1, bigbang its 3x3 square with 9, UFO every block of its color with 1 and itself last.
	/// A block that is not an item gives an empty list and leaves the step count unchanged.
	/// </summary>
	List<RNBlockControl> GetMatchedBlocksByItem(RNBlockControl bc, ref int animateBlockCountAtOnce)
	{
		List<RNBlockControl> targetList = new List<RNBlockControl>();
		if (bc.BlockType == RNBlockControl.BLOCK_TYPE.ITEM)
		{
			if (bc.BlockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL)
			{
				animateBlockCountAtOnce = 1;
				targetList = GetBlocksByShootingstarItem(bc, true);
			}
			else if (bc.BlockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW)
			{
				animateBlockCountAtOnce = 1;
				targetList = GetBlocksByShootingstarItem(bc, false);
			}
			else if (bc.BlockItem == RNBlockControl.BLOCK_ITEM.BIGBANG)
			{
				animateBlockCountAtOnce = 9;
				targetList = GetNeighboringBlocks(bc, 1).ToList();
			}
			else if (bc.BlockItem == RNBlockControl.BLOCK_ITEM.UFO)
			{
				animateBlockCountAtOnce = 1;
				targetList = MatchedBlockByColor(bc.ColorType);
				targetList.Remove(bc);
				targetList.Add(bc);
			}
		}
		return targetList;
	}


	/// <summary>
	/// Runs a combo after a 0.5s pause while CoMergeBlockItem plays. A UFO with another item draws
	/// lightning to each target and turns it into item 23 when a bigbang is present or into 21 or
	/// 22 otherwise, then crushes the origin, settles the board and fires the new items on the fast
	/// path. Every other combo sets its pacing and fires the normal chain.
	/// </summary>
	IEnumerator CoActionTouchedBlockItems(int[] aItemCount, List<RNBlockControl> crushList, RNBlockControl bc, List<RNBlockControl> items, List<RNBlockControl> visited)
	{
		
		yield return new WaitForSeconds(0.5f);

		bool isForceBreakBrickInCage = false;
		bool isNeedFast = false;
		int animateBlockCountAtOnce = 1;
		RNBlockControl.BLOCK_ITEM blockItem = bc.BlockItem;
		if (aItemCount[2] >= 2)
		{
			animateBlockCountAtOnce = 1;
			blockItem = RNBlockControl.BLOCK_ITEM.UFO;
		}
		else if ((aItemCount[2] > 0) && ((aItemCount[1] > 0) || (aItemCount[0] > 0)))
		{
			// Keeps makers idle during this combo; CoActionTouchedBlockItemFastRoot turns them
			// back on when the chain ends.
			letsMakeIceCream = false;
			isNeedFast = true;
			isForceBreakBrickInCage = true;
			int bcIndex = -1;
			Vector3 toPos = bc.transform.position;
			toPos.x -= RNAccessOption.CELL_SCALE * 0.4f;
			toPos.y += RNAccessOption.CELL_SCALE * 0.8f;
			toPos.z += -1.1f;
			if (aItemCount[1] > 0)
			{
				blockItem = RNBlockControl.BLOCK_ITEM.BIGBANG;
			}
			else
			{
				blockItem = RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL;
			}
			for (int i = 0, cnt = crushList.Count; i < cnt; ++i)
			{
				if (crushList[i] == bc)
				{
					bcIndex = i;
					continue;
				}
				Vector3 fromPos = crushList[i].transform.position;
				fromPos.y += RNAccessOption.CELL_SCALE * 0.5f;
				fromPos.z += -1.1f;
				GameObject go = BMPool.GetItem("Lightning", null);
				go.GetComponent<Lightning>().EmitLightning(fromPos, toPos, 0.5f);
				BMSoundHelper.Play("ufo_sfx",false,1f);
				// Each converted target costs 0.1s.
				yield return new WaitForSeconds(0.1f);
				int tempX = crushList[i].X;
				int tempY = crushList[i].Y;
				// Reset then Init keeps the block in its cell and replaces only its number.
				crushList[i].Reset();
				if (aItemCount[1] > 0)
				{
					animateBlockCountAtOnce = 4;
					crushList[i].Init(tempX, tempY, 23, 0);
					crushList[i].PlayChangeEffect();
				}
				else
				{
					animateBlockCountAtOnce = 1;
					crushList[i].Init(tempX, tempY, (byte)UnityEngine.Random.Range(21, 23), 0);
					crushList[i].PlayChangeEffect();
				}
			}
			// The origin is taken out so the fast chain does not fire the UFO again as one of the
			// new items.
			if (bcIndex != -1)
				crushList.RemoveAt(bcIndex);
			
			yield return new WaitForSeconds(0.2f);
			bc.LogicalCrashBlock();
			// Drop and regeneration are called directly with the phases set by hand, because
			// Update does not step while isAnimateItem is true.
			DropBlocks();
			State = STATE.DROP;
			yield return new WaitForSeconds(0.5f);
			ReGenerate();
			State = STATE.GEN;
			yield return new WaitForSeconds(1f);
		}
		else if (aItemCount[1] >= 2)
		{
			blockItem = RNBlockControl.BLOCK_ITEM.BIGBANG;
			// 49 blocks share one pacing step, the size of the 7x7 square.
			animateBlockCountAtOnce = 49;
			
		}
		else if (aItemCount[1] > 0 && aItemCount[0] > 0)
		{
			blockItem = RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL;
			animateBlockCountAtOnce = 6;
			bc.AnimationBigShootingStar();
		}
		else if (aItemCount[0] >= 2)
		{
			blockItem = RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL;
			animateBlockCountAtOnce = 2;
			bc.AnimationShootingStar(false, true, false);
		}

		// Pacing counters start from zero for the chain about to run.
		waitTime = 0;
		accumulationAnimationTime = 0;
		if (isNeedFast)
		{
			isAnimateItem = true;
			isAnimateItemFast = true;
			if (crushList.Count > 0)
				StartCoroutine(CoActionTouchedBlockItemFastRoot(crushList, items));
		}
		else
		{
			if (crushList.Count > 0)
				StartCoroutine(CoActionTouchedBlockItem(crushList, bc, items, visited, animateBlockCountAtOnce, blockItem, isForceBreakBrickInCage));
		}
	}

	/// <summary>
	/// Fires the items in crushList one round at a time: each round takes the first item, runs
	/// CoActionTouchedBlockItemFast on it, and that coroutine calls back here with the remaining
	/// items once the board has settled. When the list is empty it clears the item flags, lets
	/// makers run, reports the clear bonus or the pop count, and unlocks the scene.
	/// </summary>
	IEnumerator CoActionTouchedBlockItemFastRoot(List<RNBlockControl> crushList, List<RNBlockControl> items, int grade = 0, bool isClearBonus = false)
	{

		int animateBlockCountAtOnce = 1;
		List<RNBlockControl> visited = new List<RNBlockControl>();
		List<RNBlockControl> targetList = null;
		// blockCount counts only the current round.
		blockCount = 0;
		if (crushList.Count > 0)
		{
			RNBlockControl item = crushList[0];
			crushList.Remove(item);
			targetList = GetMatchedBlocksByItem(item, ref animateBlockCountAtOnce);
			yield return StartCoroutine(CoActionTouchedBlockItemFast(targetList, item, items, visited, animateBlockCountAtOnce, item.BlockItem, true, isClearBonus, crushList, grade));
		}
		else
		{
			isAnimateItem = false;
			isAnimateItemFast = false;
			stateElpSec = 0f;
			letsMakeIceCream = true;
			OnMakers();
			if (isClearBonus)
			{
				clearMission.AdjustStarCount();
				int stageNum = levelData.stage;
				int score = clearMission.Score;
				int starCount = clearMission.GetStarCount();
				if (onCompleteClearBonus != null)
					onCompleteClearBonus(stageNum, score, starCount);
			}
			if (onCompletePopAnimation != null && !isClearBonus)
				onCompletePopAnimation(blockCount);

			Scene.Unlock();
		}

		yield return null;
	}


	/// <summary>
	/// Fast chain: crushes each target with the firing item's effect, starting a nested chain for
	/// every other item it hits. items counts running chains and visited is shared, so a block hit
	/// twice is handled once. When the last chain finishes it scores, drops, regenerates and
	/// returns to CoActionTouchedBlockItemFastRoot with the items still waiting.
	/// </summary>
	IEnumerator CoActionTouchedBlockItemFast(List<RNBlockControl> crushList, RNBlockControl bc, List<RNBlockControl> items, List<RNBlockControl> visited, int animateBlockCountAtOnce,
		RNBlockControl.BLOCK_ITEM blockItem, bool isForceBreakBrickInCage, bool isClearBonus = false, List<RNBlockControl> madeItems = null, int grade = 0)
	{
		if (blockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL ||
			blockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW)
		{
			BMSoundHelper.Play("shootingstar_sfx", false, 1f);
		}
		else if (blockItem == RNBlockControl.BLOCK_ITEM.BIGBANG)
		{
			BMSoundHelper.Play("bigbang_sfx", false, 1f);
		}

		// Registers this chain; the chain that empties items is the one that settles the board.
		items.Add(bc);
		
		int i = 0;
		float animateTime = 0;
		if (bc.BlockType == RNBlockControl.BLOCK_TYPE.ITEM)
		{
			if (bc.BlockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL)
			{
				animateTime = 0.025f;
			}
			else if (bc.BlockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW)
			{
				animateTime = 0.025f;
			}
			else if (bc.BlockItem == RNBlockControl.BLOCK_ITEM.BIGBANG)
			{
				animateTime = 0.015f;
			}
			else if (bc.BlockItem == RNBlockControl.BLOCK_ITEM.UFO)
			{
				animateTime = 0.025f;
			}
		}

		bool isLayeredBlock = false;
		float tempAccumulationTime = 0f;
		float tempWaitTime = 0f;
		// Per-chain baselines, so this chain's pacing is measured from its own start in waitTime.
		float tempWaitStart = waitTime;
		while (crushList.Count > 0)
		{
			RNBlockControl cur = crushList[0];
			crushList.RemoveAt(0);
			// A negative coordinate means the block has already been taken off the board.
			if (visited.Contains(cur) || cur.X < 0 || cur.Y < 0)
				continue;
			visited.Add(cur);
			++blockCount;
			RNLayeredBlockControl lbc = RNLayeredBlockControl.Get(cur.X , cur.Y);
			if (lbc != null)
			{
				// A layer block on the cell takes a hit first; its mission icon is looked up with
				// the negated layer number.
				lbc.Crush(clearMission.GetBlockerIcon(-lbc.BlockNum));
				if (clearMission.IsContainClearLayer)
				{
					UpdateLayerdBlockTartgetBoard(lbc);
				}
				isLayeredBlock = true;
				// A cage absorbs the hit and keeps its block, unless cages are being forced and
				// the caged block is itself an item.
				if (lbc.BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE)
				{
					if (bc.BlockType == RNBlockControl.BLOCK_TYPE.ITEM && isForceBreakBrickInCage)
					{
						if (cur.BlockType != RNBlockControl.BLOCK_TYPE.ITEM)
							continue;
					}
					else
					{
						continue;
					}
				}
			}

			if (cur.BlockType == RNBlockControl.BLOCK_TYPE.PENGUIN)
			continue;

			// The nested item is removed from madeItems so the root does not fire it a second
			// time.
			if (bc != cur && cur.BlockType == RNBlockControl.BLOCK_TYPE.ITEM)
			{
				int animateCountAtOnce = 1;
				List<RNBlockControl> list = GetMatchedBlocksByItem(cur, ref animateCountAtOnce);
				madeItems.Remove(cur);
				if (list.Count > 0)
					StartCoroutine(CoActionTouchedBlockItemFast(list, cur, items, visited, animateCountAtOnce, cur.BlockItem, isForceBreakBrickInCage, isClearBonus, madeItems, grade));
			}

			// Blockers and combination blocks use their own damage rules and are counted through
			// UpdateBlockerTargetBoard.
			if (cur.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER || cur.BlockType == RNBlockControl.BLOCK_TYPE.COMBINATION)
			{
				if (cur.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER)
					cur.CheckMyBlockerTypeAndItemType(clearMission.GetBlockerIcon(cur.BlockNum), blockItem);
				else
					cur.CheckBlockRangeBeforeMoonCombination(clearMission.GetBlockerIcon(cur.BlockNum), () => { State = STATE.POP; });
				UpdateBlockerTargetBoard(cur);
			}
			else if (blockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL ||
				blockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW)
			{
				// The third argument tells the block whether this chain has used more than 2.5s of
				// planned time.
				cur.AnimationShootingStar(false, false, tempAccumulationTime > 2.5f, clearMission.GetBlockerIcon(cur.BlockNum));
				UpdateBlockTargetBoard(stageScore, cur);
			}
			else if (blockItem == RNBlockControl.BLOCK_ITEM.UFO)
			{
				Vector3 fromPos = bc.transform.position;
				fromPos.x -= RNAccessOption.CELL_SCALE * 0.4f;
				fromPos.y += RNAccessOption.CELL_SCALE * 0.8f;
				fromPos.z += -5;
				Vector3 toPos = cur.transform.position;
				toPos.y += RNAccessOption.CELL_SCALE * 0.5f;
				toPos.z += -5;
				// Lightning and its sound play only within the 2.5s budget.
				if (tempAccumulationTime < 2.5f)
				{
					GameObject go = BMPool.GetItem("Lightning", null);
					go.GetComponent<Lightning>().EmitLightning(toPos, fromPos, 0.2f);
					BMSoundHelper.Play("ufo_sfx",false,1f);
				}
				cur.Crash(itemMode, isLayeredBlock, clearMission.GetBlockerIcon(cur.BlockNum));
				UpdateBlockTargetBoard(stageScore, cur);
			}
			else if (blockItem == RNBlockControl.BLOCK_ITEM.BIGBANG)
			{
				cur.AnimationItem(clearMission.GetBlockerIcon(cur.BlockNum));
				UpdateBlockTargetBoard(stageScore, cur);
			}
			else
			{
				cur.Crash(itemMode, isLayeredBlock, clearMission.GetBlockerIcon(cur.BlockNum));
				UpdateBlockTargetBoard(stageScore, cur);
			}
			// Wait owed is planned time minus time already elapsed for this chain; planned time
			// grows by animateTime once per animateBlockCountAtOnce blocks. Example: a star at
			// 0.025 per block plans 0, 0.025, 0.05 and so on, so with little time elapsed each
			// block waits about 0.025s.
			float wait = tempAccumulationTime - tempWaitTime;

			if (i % animateBlockCountAtOnce == 0)
			{
				tempAccumulationTime += animateTime;
				tempWaitTime = waitTime - tempWaitStart;
			}

			if (wait > 0f && tempAccumulationTime < 2.5f)
			{
				yield return new WaitForSeconds(wait);
			}
			else
			{
				// With nothing owed or past the budget, every fifth block yields one frame and
				// resets the baselines, so long chains keep moving without stalling.
				if (i % 5 == 0)
				{
					tempAccumulationTime = 0f;
					tempWaitStart = waitTime;
					tempWaitTime = 0f;
					yield return null;
				}
			}
			i++;
		}

		items.Remove(bc);

		// Only the last running chain settles the board.
		if (items.Count == 0)
		{
			isAnimationShiningCube = false;
			
			float wait = accumulationAnimationTime - waitTime;
			accumulationAnimationTime += animateTime;
			if (wait > 0f && accumulationAnimationTime < 2.5f)
			{
				yield return new WaitForSeconds(wait);
			}
			// Scores the round, drops and regenerates with fixed pauses, then returns to the root
			// with the next round number.
			State = STATE.POP;
			ComputeScore(blockCount, bc, isClearBonus);
			DropBlocks();
			State = STATE.DROP;
			yield return new WaitForSeconds(0.5f);
			ReGenerate();
			State = STATE.GEN;
			yield return new WaitForSeconds(0.28f);
			yield return StartCoroutine(CoActionTouchedBlockItemFastRoot(madeItems, items, grade + 1, isClearBonus));
		}
	}

	/// <summary>
	/// Normal-speed chain, paced with the shared accumulationAnimationTime and a 1.5s budget and
	/// without baseline resets. During the clear bonus it also expands the origin item and passes
	/// madeItems on. When the last chain ends it scores, then either settles and continues the
	/// clear bonus or runs callback and unlocks the scene.
	/// </summary>
	IEnumerator CoActionTouchedBlockItem(List<RNBlockControl> crushList, RNBlockControl bc, List<RNBlockControl> items, List<RNBlockControl> visited,
		int animateBlockCountAtOnce, RNBlockControl.BLOCK_ITEM blockItem, bool isForceBreakBrickInCage, bool isClearBonus = false, List<RNBlockControl> madeItems = null,
		Action callback = null)
	{
		if (blockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL ||
			blockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW)
		{
			BMSoundHelper.Play("shootingstar_sfx", false, 1f);
		}
		else if (blockItem == RNBlockControl.BLOCK_ITEM.BIGBANG)
		{
			BMSoundHelper.Play("bigbang_sfx", false, 1f);
		}

		items.Add(bc);
		
		int i = 0;
		float animateTime = 0;
		if (bc.BlockType == RNBlockControl.BLOCK_TYPE.ITEM)
		{
			if (bc.BlockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL)
			{
				// Each kind plans twice the time per step that the fast chain uses.
				animateTime = 0.05f;
			}
			else if (bc.BlockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW)
			{
				animateTime = 0.05f;
			}
			else if (bc.BlockItem == RNBlockControl.BLOCK_ITEM.BIGBANG)
			{
				animateTime = 0.03f;
			}
			else if (bc.BlockItem == RNBlockControl.BLOCK_ITEM.UFO)
			{
				animateTime = 0.05f;
			}
		}

		bool isLayeredBlock = false;
		while (crushList.Count > 0)
		{
			RNBlockControl cur = crushList[0];
			crushList.RemoveAt(0);
			if (visited.Contains(cur) || cur.X < 0 || cur.Y < 0)
				continue;
			visited.Add(cur);
			++blockCount;
			RNLayeredBlockControl lbc = RNLayeredBlockControl.Get(cur.X , cur.Y );
			if (lbc != null)
			{
				lbc.Crush(clearMission.GetBlockerIcon(-lbc.BlockNum));
				if (clearMission.IsContainClearLayer)
				{
					UpdateLayerdBlockTartgetBoard(lbc);
				}
				isLayeredBlock = true;
				if (lbc.BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE)
				{
					if (bc.BlockType == RNBlockControl.BLOCK_TYPE.ITEM && isForceBreakBrickInCage)
					{
						if (cur.BlockType != RNBlockControl.BLOCK_TYPE.ITEM)
							continue;
					}
					else
					{
						continue;
					}
				}
			}

			if (cur.BlockType == RNBlockControl.BLOCK_TYPE.PENGUIN)
			continue;

			// In the clear bonus the origin is an item that has not been fired yet, so it is
			// expanded like any other item it reaches.
			if ((bc != cur && cur.BlockType == RNBlockControl.BLOCK_TYPE.ITEM) || (bc == cur && isClearBonus))
			{
				int animateCountAtOnce = 1;
				List<RNBlockControl> list = GetMatchedBlocksByItem(cur, ref animateCountAtOnce);
				if (isClearBonus)
				{
					madeItems.Remove(cur);
					if (list.Count > 0)
						StartCoroutine(CoActionTouchedBlockItem(list, cur, items, visited, animateCountAtOnce, cur.BlockItem, isForceBreakBrickInCage, isClearBonus, madeItems));
				}
				else
				{
					if (list.Count > 0)
						StartCoroutine(CoActionTouchedBlockItem(list, cur, items, visited, animateCountAtOnce, cur.BlockItem, isForceBreakBrickInCage));
				}
			}

			if (cur.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER || cur.BlockType == RNBlockControl.BLOCK_TYPE.COMBINATION)
			{
				if (cur.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER)
					cur.CheckMyBlockerTypeAndItemType(clearMission.GetBlockerIcon(cur.BlockNum),blockItem);
				else if (cur.BlockType == RNBlockControl.BLOCK_TYPE.COMBINATION)
					cur.CheckBlockRangeBeforeMoonCombination(clearMission.GetBlockerIcon(cur.BlockNum), () => { State = STATE.POP; });
				UpdateBlockerTargetBoard(cur);
			}
			else if (blockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL ||
				blockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW)
			{
				cur.AnimationShootingStar(false, false,accumulationAnimationTime>1.5f, clearMission.GetBlockerIcon(cur.BlockNum));
				UpdateBlockTargetBoard(stageScore, cur);
			}
			else if (blockItem == RNBlockControl.BLOCK_ITEM.UFO)
			{
				Vector3 fromPos = bc.transform.position;
				fromPos.x -= RNAccessOption.CELL_SCALE * 0.4f;
				fromPos.y += RNAccessOption.CELL_SCALE * 0.8f;
				fromPos.z += -5;
				Vector3 toPos = cur.transform.position;
				toPos.y += RNAccessOption.CELL_SCALE * 0.5f;
				toPos.z += -5;
				if (accumulationAnimationTime < 1.5f)
				{
					GameObject go = BMPool.GetItem("Lightning", null);
					go.GetComponent<Lightning>().EmitLightning(toPos, fromPos, 0.2f);
					BMSoundHelper.Play("ufo_sfx",false,1f);
				}
				cur.Crash(itemMode, isLayeredBlock, clearMission.GetBlockerIcon(cur.BlockNum));
				UpdateBlockTargetBoard(stageScore, cur);
			}
			else if (blockItem == RNBlockControl.BLOCK_ITEM.BIGBANG)
			{
				cur.AnimationItem(clearMission.GetBlockerIcon(cur.BlockNum));
				UpdateBlockTargetBoard(stageScore, cur);
			}
			else
			{
				cur.Crash(itemMode, isLayeredBlock, clearMission.GetBlockerIcon(cur.BlockNum));
				UpdateBlockTargetBoard(stageScore, cur);
			}
			// Same pacing as the fast chain, but measured against the shared totals from the start
			// of the whole action.
			float wait = accumulationAnimationTime - waitTime;

			if (i % animateBlockCountAtOnce == 0)
			{
				accumulationAnimationTime += animateTime;
			}

			if (wait > 0f && accumulationAnimationTime < 1.5f)
			{
				yield return new WaitForSeconds(wait);
			}
			else
			{
				if (i % 5  == 0)
					yield return null;
			}
			i++;
		}
		items.Remove(bc);

		// Only the chain that empties items finishes the action.
		if (items.Count == 0)
		{
			isAnimationShiningCube = false;


			float wait = accumulationAnimationTime - waitTime;
			accumulationAnimationTime += animateTime;
			if (wait > 0f && accumulationAnimationTime < 1.5f)
			{
				yield return new WaitForSeconds(wait);
			}
			State = STATE.POP;
			// The pop count is not reported during the clear bonus.
			if (onCompletePopAnimation != null && !isClearBonus)
				onCompletePopAnimation(blockCount);
			isAnimateItem = false;
			ComputeScore(blockCount, bc, isClearBonus);

			// The clear bonus settles the board and moves on to the next made item through
			// CoAnimationClearBonusAction.
			if (isClearBonus)
			{
				DropBlocks();
								
				State = STATE.DROP;
				yield return new WaitForSeconds(0.5f);
				ReGenerate();
				State = STATE.GEN;
				yield return new WaitForSeconds(0.1f);
				yield return StartCoroutine(CoAnimationClearBonusAction(madeItems, items));
			}
			else
			{
				if (callback != null)
				{
					callback();
				}
				Scene.Unlock();
			}
		}
	}

	#endregion Item_Action

	#region RoyalNong_Action

	/// <summary>
	/// Set once the stage outcome is decided; RefreshBlocker stops ticking bombs and
	/// OnCompleteAnimationExplosion does not report a loss while it is true.
	/// </summary>
	public bool endStage = false;
	/// <summary>
	/// Lowered by the size of each crushed group.
	/// </summary>
	public int remainBlockCount;
	/// <summary>
	/// Handles a touch on a plain or crushable block. In one-touch mode the first touch crushes;
	/// otherwise the first touch highlights a group and a second touch on the same group crushes
	/// it. In an item mode the chosen item is applied to the block instead.
	/// </summary>
	public void ActionTouchedBlock(RNBlockControl bc)
	{
		Debugger.Assert(bc != null);
		CrushBlockSet<RNBlockControl> crushSet = null;
		bool enableOneTouch = DataContainer<Data.Root>.Data.gameData.record.enableOneTouch;
		
		switch (itemMode)
		{
			case ITEM_MODE.NONE:
				if (enableOneTouch)
				{
					object[] arrList = GetMatchedBlocks(bc);
					crushSet = (CrushBlockSet<RNBlockControl>)arrList[0];
					int cnt = crushSet.Count;
					// prevCrushSet gathers blocks whose crush is still animating; a touch whose
					// group starts with one of them is ignored so a group is not crushed twice.
					if (prevCrushSet == null)
					{
						prevCrushSet = crushSet;
					}
					else
					{
						if (cnt > 0 && prevCrushSet.Contains(crushSet[0]))
						{
							Debug.LogError("isDubbleTouched");
							return;
						}
						for (int i = 0, count = crushSet.Count; i < count; ++i)
						{
							if (!prevCrushSet.Contains(crushSet[i]))
								prevCrushSet.Add(crushSet[i]);
						}
					}
					CrushBlockSet<RNLayeredBlockControl> layeredCrushSet = (CrushBlockSet<RNLayeredBlockControl>)arrList[1];
					int cnt2 = layeredCrushSet.Count;

					// A group below the minimum turns gray, leaves prevCrushSet and costs no move.
					if (cnt > 0 && cnt < MinCrushBlockCount)
					{
						BMSoundHelper.Play("non_match", false, 1f);
						// 소리 출력
						for (int i = 0; i < cnt; ++i)
						{
							crushSet[i].SetGraySprite();
							if (prevCrushSet.Contains(crushSet[i]))
								prevCrushSet.Remove(crushSet[i]);
						}
						break;
					}
					else if (cnt == 0 && cnt2 > 0)
					{
						BMSoundHelper.Play("non_match", false, 1f);
						// 소리 출력
						for (int i = 0; i < cnt2; i++)
						{
							RNBlockControl VisibleblockControll = RNBlockControl.Get(layeredCrushSet[i].X, layeredCrushSet[i].Y);
							VisibleblockControll.AnimationNotMove(true);
							layeredCrushSet[i].AnimationNotMove();
						}
						break;
					}
					// Cages over blocks in the group take a hit.
					for (int i = 0; i < cnt2; i++)
					{
						layeredCrushSet[i].Crush(clearMission.GetBlockerIcon(-layeredCrushSet[i].BlockNum));
						if (clearMission.IsContainClearLayer)
						{
							UpdateLayerdBlockTartgetBoard(layeredCrushSet[i]);
						}
					}
					List<RNBlockControl> listSet = crushSet.ToList();
					stateElpSec = 0;
					foreach (RNBlockControl _crushItem in listSet)
					{
						_crushItem.Select(true);
						_crushItem.Bounce();
					}
					// Blockers next to the group that are damaged by neighbors lose life when
					// colorless or of the touched color.
					CrushBlockSet<RNBlockControl> neighborSet = GetNeighborBlocker(crushSet);
					foreach (RNBlockControl bm in neighborSet)
					{
						bm.CheckMeAndMyNeighborColor(clearMission.GetBlockerIcon(bm.BlockNum), bc.ColorType);
						UpdateBlockerTargetBoard(bm);
					}
					// Move and aurora bombs tick down once per move.
					RefreshBlocker();
					ComputeScore(crushSet.Count, bc);
					// A move is recorded only while moves remain, and TouchCnt never goes below 0.
					if (TouchCnt > 0)
						AddUsedTouchCnt();
					TouchCnt = Mathf.Max(TouchCnt - 1,0);
					// 체크
					foreach (RNBlockControl _bc in crushSet)
					{
						UpdateBlockTargetBoard(stageScore, _bc);
					}
					remainBlockCount -= crushSet.Count;
					if (onTouchedBlock != null)
						onTouchedBlock(cnt);
					// Five or more blocks merge into an item; smaller groups crush in spreading
					// waves.
					if (crushSet.Count >= 5)
						StartCoroutine(CoMergeBlock(listSet, BLOCK_CRUSH_SPEED, bc, onCompletePopAnimation));
					else
						StartCoroutine(CoCrushBlockSpread(listSet, BLOCK_CRUSH_SPEED, bc, onCompletePopAnimation));
				}
				else if (touchedSet == null)
				{
					object[] arrList = GetMatchedBlocks(bc);
					touchedSet = (CrushBlockSet<RNBlockControl>)arrList[0];
					CrushBlockSet<RNLayeredBlockControl> layeredCrushSet = (CrushBlockSet<RNLayeredBlockControl>)arrList[1];
					int cnt = touchedSet.Count;
					int cnt2 = layeredCrushSet.Count;

					if (cnt > 0 && cnt < MinCrushBlockCount)
					{
						BMSoundHelper.Play("non_match", false, 1f);		// 소리 출력
						foreach (RNBlockControl e in touchedSet)
						{
							e.Select(false);
							e.SetGraySprite();
						}
						touchedSet = null;
						break;
					}
					else if (cnt == 0 && cnt2 > 0)
					{
						BMSoundHelper.Play("non_match", false, 1f);		// 소리 출력
						for (int i = 0; i < cnt2; i++)
						{
							RNBlockControl VisibleblockControll = RNBlockControl.Get(layeredCrushSet[i].X, layeredCrushSet[i].Y);
							VisibleblockControll.Select(false);
							VisibleblockControll.AnimationNotMove(true);
							layeredCrushSet[i].AnimationNotMove();
						}
						touchedSet = null;
						return;
					}

					BMSoundHelper.Play("pop", false, 1f);

					stateElpSec = 0;
					foreach (RNBlockControl e in touchedSet)
					{
						e.Select(true);
						e.Bounce();
					}
				}
				else
				{
					object[] arrList = GetMatchedBlocks(bc);
					crushSet = (CrushBlockSet<RNBlockControl>)arrList[0];
					CrushBlockSet<RNLayeredBlockControl> layeredCrushSet = (CrushBlockSet<RNLayeredBlockControl>)arrList[1];
					int cnt = crushSet.Count;
					int cnt2 = layeredCrushSet.Count;

					if (cnt > 0 && cnt < MinCrushBlockCount)
					{
						BMSoundHelper.Play("non_match", false, 1f);		// 소리 출력
						foreach (RNBlockControl e in touchedSet)
						{
							e.Select(false);
						}
						foreach (RNBlockControl e in crushSet)
						{
							e.Select(false);
							e.SetGraySprite();
						}
						touchedSet = null;
						break;
					}
					else if (cnt == 0 && cnt2 > 0)
					{
						BMSoundHelper.Play("non_match", false, 1f);		// 소리 출력

						for (int i = 0; i < cnt2; i++)
						{
							RNBlockControl VisibleblockControll = RNBlockControl.Get(layeredCrushSet[i].X, layeredCrushSet[i].Y);
							VisibleblockControll.AnimationNotMove(true);
							layeredCrushSet[i].AnimationNotMove();
						}
						return;
					}
					
					List<RNBlockControl> result = CompareCrushBlockSet(touchedSet, crushSet);
					if (result != null)
					{
						if (prevCrushSet == null)
						{
							prevCrushSet = crushSet;
						}
						else
						{
							if (crushSet.Count > 0 && prevCrushSet.Contains(crushSet[0]))
							{
								Debug.LogError("isDubbleTouched");
								return;
							}
							for (int i = 0, count = crushSet.Count; i < count; ++i)
							{
								if (!prevCrushSet.Contains(crushSet[i]))
									prevCrushSet.Add(crushSet[i]);
							}
						}

						foreach (RNBlockControl e in result)
						{
							e.Bounce();
						}
						for (int i = 0; i < cnt2; i++)
						{
							layeredCrushSet[i].Crush(clearMission.GetBlockerIcon(-layeredCrushSet[i].BlockNum));
							if (clearMission.IsContainClearLayer)
							{
								UpdateLayerdBlockTartgetBoard(layeredCrushSet[i]);
							}
						}
						CrushBlockSet<RNBlockControl> neighborSet = GetNeighborBlocker(crushSet);
						foreach (RNBlockControl bm in neighborSet)
						{
							bm.CheckMeAndMyNeighborColor(clearMission.GetBlockerIcon(bm.BlockNum), bc.ColorType);
							UpdateBlockerTargetBoard(bm);
						}
						touchedSet = null;
						RefreshBlocker();
						ComputeScore(result.Count, bc);
						if (TouchCnt > 0)
							AddUsedTouchCnt();
						TouchCnt = Mathf.Max(TouchCnt - 1, 0);
						foreach (RNBlockControl _bc in crushSet)
						{
							UpdateBlockTargetBoard(stageScore, _bc);
						}
						remainBlockCount -= crushSet.Count;
						if (onTouchedBlock != null)
							onTouchedBlock(cnt);
						if (crushSet.Count >= 5)
							StartCoroutine(CoMergeBlock(result, BLOCK_CRUSH_SPEED, bc, onCompletePopAnimation));
						else
							StartCoroutine(CoCrushBlockSpread(result, BLOCK_CRUSH_SPEED, bc, onCompletePopAnimation));
						stateElpSec = 0;
					}
					else
					{
						BMSoundHelper.Play("pop", false, 1f);
						foreach (RNBlockControl e in touchedSet)
						{
							e.Select(false);
						}
						foreach (RNBlockControl e in crushSet)
						{
							e.Select(true);
							e.Bounce();
						}
						touchedSet = crushSet;
						stateElpSec = 0;
					}
				}
				break;
			// Hammer: the single touched block is crushed if it allows it; no move is spent here.
			case ITEM_MODE.HAMMER:
				if (!enableOneTouch && (touchedSet != null))
				{
					foreach (RNBlockControl e in touchedSet)
					{
						e.Select(false);
					}
				}
				if (!bc.IsAbleCrushHammer())
					return;
				crushSet = new CrushBlockSet<RNBlockControl>();
				crushSet.Add(bc);
				isAlreadyUseItem = true;
				StartCoroutine(CoCrushHammer(crushSet));
				stateElpSec = 0;
				remainBlockCount -= crushSet.Count;
				break;
			// Row and column breakers and the UFO turn the touched block into item 22, 21 or 23
			// plus its color, the same numbers CoCrushInGameItem then fires; only plain blocks,
			// shining cubes and move bombs qualify.
			case ITEM_MODE.ROW_BREAKER:
				if (!enableOneTouch && (touchedSet != null))
				{
					foreach (RNBlockControl e in touchedSet)
					{
						e.Select(false);
					}
				}
				if (bc.BlockType != RNBlockControl.BLOCK_TYPE.BLOCK &&
					bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.SHININGCUBE &&
					bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.MOVEBOMB)
					return;
				isAlreadyUseItem = true;
				StartCoroutine(CoCrushInGameItem(bc, 22));
				stateElpSec = 0;
				break;
			case ITEM_MODE.COL_BREAKER:
				if (!enableOneTouch && (touchedSet != null))
				{
					foreach (RNBlockControl e in touchedSet)
					{
						e.Select(false);
					}
				}
				if (bc.BlockType != RNBlockControl.BLOCK_TYPE.BLOCK &&
					bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.SHININGCUBE &&
					bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.MOVEBOMB)
					return;
				isAlreadyUseItem = true;
				StartCoroutine(CoCrushInGameItem(bc, 21));
				stateElpSec = 0;
				break;
			case ITEM_MODE.UFO:
				if (!enableOneTouch && (touchedSet != null))
				{
					foreach (RNBlockControl e in touchedSet)
					{
						e.Select(false);
					}
				}
				if (bc.BlockType != RNBlockControl.BLOCK_TYPE.BLOCK &&
					bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.SHININGCUBE &&
					bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.MOVEBOMB)
					break;
				isAlreadyUseItem = true;
				StartCoroutine(CoCrushInGameItem(bc, 23 + bc.ColorType));
				stateElpSec = 0;
				break;
			// Paint: a popup picks a color; a nonzero color that differs from the block's recolors
			// it and refreshes group hints 1.2s later, anything else cancels the item.
			case ITEM_MODE.PAINT:
				if (!enableOneTouch && (touchedSet != null))
				{
					foreach (RNBlockControl e in touchedSet)
					{
						e.Select(false);
					}
				}
				if (bc.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER)
					break;
				Camera cam = Scene.SceneCamera;
				Vector3 pos = Vector3.zero;
				if (cam != null)
					pos = cam.WorldToScreenPoint(bc.gameObject.transform.position);
				isAlreadyUseItem = true;
				Scene.ShowPopup("PaintPopup", pos, (object result) =>
				{
					int color = (int)result;
					if (color != 0 && color != bc.ColorType)
					{
						BMSoundHelper.Play("item_magic", false, 1f);
						bc.ChangeColor(color, ITEM_MODE.PAINT);
						Scene.SendMessage<RNPlaySceneHandler>("OnCompleteItemUse", itemMode);
						Invoke("SetBlockState", 1.2f);
					}
					else
					{
						// 취소 옆을 때
						Scene.SendMessage<RNPlaySceneHandler>("OnCancleItemUse", itemMode);
					}
				});
				break;
		}
	}

	/// <summary>
	/// Handles a touch on an item block. A caged item just shakes. The connected items form the
	/// group; with two-touch mode the first touch only highlights. The scene is locked, and a group
	/// of more than one item with isUseMerge plays a combo, otherwise the item fires alone. One
	/// move is spent either way.
	/// </summary>
	public void ActionTouchedBlockItem(RNBlockControl bc, bool isUseMerge = true)
	{
		Debugger.Assert(bc != null);
		RNLayeredBlockControl  boardBlock = RNLayeredBlockControl.Get(bc.X  , bc.Y );
		if (boardBlock != null && boardBlock.BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE)
		{
			BMSoundHelper.Play("non_match", false, 1f);		// 소리 출력
			bc.AnimationNotMove(true);
			boardBlock.AnimationNotMove();
			return;
		}


		object[] arrList = GetMatchedBlocks(bc);
		CrushBlockSet<RNBlockControl> crushSet = (CrushBlockSet<RNBlockControl>)arrList[0];
		List<RNBlockControl> itemList = null;
		int itemCnt =1;
		bool enableOneTouch = DataContainer<Data.Root>.Data.gameData.record.enableOneTouch;

		if (!enableOneTouch)
		{
			if (touchedSet == null)
			{
				touchedSet = crushSet;
				foreach (RNBlockControl bm in touchedSet)
				{
					bm.Select(true);
				}
				return;
			}
			else
			{
				if (CompareCrushBlockSet(touchedSet, crushSet) == null)
				{
					foreach (RNBlockControl bm in touchedSet)
					{
						bm.Select(false);
					}
					foreach (RNBlockControl bm in crushSet)
					{
						bm.Select(true);
					}
					touchedSet = crushSet;
					return;
				}
				else
				{
					touchedSet = null;
				}
			}
		}

		Scene.Lock();
		List<RNBlockControl> items = new List<RNBlockControl>();
		List<RNBlockControl> visited = new List<RNBlockControl>();
		isAnimationShiningCube = true;
		// Update stops stepping until the chains clear isAnimateItem.
		isAnimateItem = true;


		waitTime = 0f;
		accumulationAnimationTime = 0f;
		blockCount = 0;
		RefreshBlocker();
		if (crushSet.Count > 1 && isUseMerge)
		{
			CrushLayeredBlock( crushSet.ToList());
			int[] aItemCount =new int[3];
			// bc is passed by ref and may become the group's UFO, which then receives the merge.
			itemList = GetMatchedBlocksByItems(ref aItemCount, crushSet.ToList(), ref bc);
			StartCoroutine(CoMergeBlockItem(crushSet.ToList(), bc));
			StartCoroutine(CoActionTouchedBlockItems(aItemCount, itemList, bc, items, visited));
		}
		else
		{
			itemList = GetMatchedBlocksByItem(bc, ref itemCnt);
			if(itemList.Count>0)
				StartCoroutine(CoActionTouchedBlockItem(itemList, bc, items, visited, itemCnt, bc.BlockItem, false));
		}
		if (TouchCnt > 0)
			AddUsedTouchCnt();
		TouchCnt = Mathf.Max(TouchCnt - 1, 0);
		// Unity runs started coroutines up to their first yield right away, so this reports
		// whatever blockCount those first steps have counted.
		if(onTouchedBlock!=null)
			onTouchedBlock(blockCount);
	}


	/// <summary>
	/// Handles a touch on combination blocks: the connected matching combinations merge into the
	/// touched one, after the same size checks and two-touch highlighting as plain blocks. The
	/// scene stays locked until the merge sets POP.
	/// </summary>
	public void ActionTouchedBlockCombination(RNBlockControl bc)
	{
		Debugger.Assert(bc != null);
		object[] arrList = GetMatchedBlocks(bc);
		CrushBlockSet<RNBlockControl> crushSet = (CrushBlockSet<RNBlockControl>)arrList[0];
		CrushBlockSet<RNLayeredBlockControl> layeredCrushSet = (CrushBlockSet<RNLayeredBlockControl>)arrList[1];

		int cnt = crushSet.Count;
		int cnt2 = layeredCrushSet.Count;

		if (cnt > 0 && cnt < MinCrushBlockCount)
		{
			BMSoundHelper.Play("non_match", false, 1f);      // 소리 출력
			for (int i = 0; i < cnt; ++i)
			{
				crushSet[i].AnimationNotMove(true);
			}
			return;
		}
		else if (cnt == 0 && cnt2 > 0)
		{
			BMSoundHelper.Play("non_match", false, 1f);     // 소리 출력
			for (int i = 0; i < cnt2; i++)
			{
				RNBlockControl VisibleblockControll = RNBlockControl.Get(layeredCrushSet[i].X, layeredCrushSet[i].Y);
				VisibleblockControll.AnimationNotMove(true);
				layeredCrushSet[i].AnimationNotMove();
			}
			return;
		}

		bool enableOneTouch = DataContainer<Data.Root>.Data.gameData.record.enableOneTouch;

		if (!enableOneTouch)
		{
			// 터치한 블록에 달 후보 셋 터치효과
			if (touchedSet == null)
			{
				touchedSet = crushSet;
				foreach (RNBlockControl bm in touchedSet)
				{
					bm.Select(true);
				}
				return;
			}
			else
			{
				if (CompareCrushBlockSet(touchedSet, crushSet) == null)
				{
					foreach (RNBlockControl bm in touchedSet)
					{
						bm.Select(false);
					}

					foreach (RNBlockControl bm in crushSet)
					{
						bm.Select(true);
					}
					touchedSet = crushSet;
					return;
				}
				else
					touchedSet = null;
			}
		}

		Scene.Lock();
		blockCount = 0;
		RefreshBlocker();
		StartCoroutine(CoCombineBlocks(crushSet.ToList(), bc, () =>
		{
			State = STATE.POP;
			Scene.Unlock();
		}));

		if (TouchCnt > 0)
			AddUsedTouchCnt();
		TouchCnt = Mathf.Max(TouchCnt - 1, 0);
		if (onTouchedBlock != null)
			onTouchedBlock(blockCount);
	}

	/// <summary>
	/// Gives one hit to each layer block under the listed blocks and counts layers toward the
	/// mission.
	/// </summary>
	void CrushLayeredBlock(List<RNBlockControl> crushList)
	{
		for (int i = 0, cnt = crushList.Count; i < cnt; ++i)
		{
			RNLayeredBlockControl lbc = RNLayeredBlockControl.Get(crushList[i].X, crushList[i].Y);
			if (lbc != null)
			{
				lbc.Crush(clearMission.GetBlockerIcon(-lbc.BlockNum));
				if (clearMission.IsContainClearLayer)
				{
					UpdateLayerdBlockTartgetBoard(lbc);
				}
			}
		}
	}

	/// <summary>
	/// For each column it finds the block nearest y 0, skipping empty cells and blocks numbered 0.
	/// A penguin there with no layer on its cell and no out-teleporter is collected. The coroutine
	/// always starts and sets POP, even when no penguin is found; the return value tells Update
	/// whether to wait for collection.
	/// </summary>
	public bool GetCoinForPenguinEpisode()
	{
		bool isGetCoin = false;
		
		int maxIndex, indexX = RNAccessOption.CELL_X, indexY = RNAccessOption.CELL_Y;

		
		List<RNBlockControl> penguinList = new List<RNBlockControl>();
		for (int x = 0; x < indexX; x++)
		{
			RNBlockControl bc = RNBlockControl.Get(x, 0);
			maxIndex = 1;
			while (maxIndex < indexY)
			{
				if (bc == null)
				{
					bc = RNBlockControl.Get(x, maxIndex++);
					continue;
				}

				if (bc.BlockNum == 0)
				{
					bc = RNBlockControl.Get(x, maxIndex++);
					continue;
				}
				else
					break;
			}
			/// Penguin 일경우 이펙트 처리.
			if (bc != null 
				&& bc.BlockType == RNBlockControl.BLOCK_TYPE.PENGUIN
				&& RNLayeredBlockControl.blocks[bc.X, bc.Y] == null
				&& this.outTelePortMap[bc.X, bc.Y] == 0 )				
			{
				isGetCoin = true;
				penguinList.Add(bc);
			}
		}


		
		StartCoroutine(CoGetCoinForPenguinEpisode(penguinList));
		return isGetCoin;
	}

	/// <summary>
	/// Each penguin is destroyed, counted toward the mission and scored SCORE_BEAR, one every
	/// BLOCK_CRUSH_SPEED; the flag is cleared by an invoke timed to the same total.
	/// </summary>
	IEnumerator CoGetCoinForPenguinEpisode(List<RNBlockControl> penguinList)
	{
		State = STATE.POP;
		if(penguinList.Count == 0)
		{
			SetIsAnimatePenguinCollectFalse();
		}
		else
		{
			Invoke("SetIsAnimatePenguinCollectFalse", BLOCK_CRUSH_SPEED * penguinList.Count);

			for (int i = 0; i < penguinList.Count; ++i)
			{
				RNBlockControl bc = penguinList[i];
				bc.DestroyPenguin(clearMission.GetBlockerIcon(bc.BlockNum));
				UpdateBlockerTargetBoard(bc);
				ComputeScore(1, bc);

				object[] parm = new object[2];
				parm[0] = bc.Coin;
				parm[1] = bc.transform.position;
				yield return new WaitForSeconds(BLOCK_CRUSH_SPEED);
			}
		}
	}
	
	void SetIsAnimatePenguinCollectFalse()
	{
		isAnimatePenguinCollect = false;
	}

	/// <summary>
	/// Depth-first flood fill from bc over the four neighbors, using AddMatchedBlock's rules.
	/// Returns [matched blocks, cages met]; caged cells go to the second set and are not expanded.
	/// A penguin or neighbor-damaged start gives two empty sets, and a caged start gives no blocks
	/// and one cage.
	/// </summary>
	public object[] GetMatchedBlocks(RNBlockControl bc)
	{
		Debugger.Assert(bc != null);
		object[] arrList = new object[2];
		CrushBlockSet<RNBlockControl> crushSet = new CrushBlockSet<RNBlockControl>();
		CrushBlockSet<RNLayeredBlockControl> layeredCrushSet = new CrushBlockSet<RNLayeredBlockControl>();
		Stack<RNBlockControl> stack = new Stack<RNBlockControl>();
		stack.Push(bc);

		if (bc.BlockType == RNBlockControl.BLOCK_TYPE.PENGUIN || bc.IsDamagedByNeighbor)
		{
			arrList[0] = crushSet;
			arrList[1] = layeredCrushSet;

			return arrList;
		}

		while (stack.Count > 0)
		{
			RNBlockControl cur = stack.Pop();

			RNLayeredBlockControl boardBlock = RNLayeredBlockControl.Get(cur.X , cur.Y );

			if (boardBlock != null && boardBlock.BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE)
			{
				if (!layeredCrushSet.Contains(boardBlock))
					layeredCrushSet.Add(boardBlock);
				continue;
			}
			else
			{
				if (crushSet.Contains(cur))
				{
					continue;
				}

				crushSet.Add(cur);

				for (int offset = -1; offset <= 1; offset += 2)
				{
					AddMatchedBlock(bc,ref stack, ref layeredCrushSet, cur.X  + offset, cur.Y );
					AddMatchedBlock(bc, ref stack, ref layeredCrushSet, cur.X , cur.Y  + offset);
				}
			}
		}
		arrList[0] = crushSet;
		arrList[1] = layeredCrushSet;

		return arrList;
	}

	/// <summary>
	/// Pushes the block at (x, y) when it matches the fill's origin bc. An item origin accepts any
	/// item; a colored origin accepts non-item, non-damaged blocks of its color; a combination
	/// origin accepts the same combination with the same Life. A caged match is recorded as a cage
	/// instead of pushed. An origin with color 0 matches only through the combination rule.
	/// </summary>
	public void AddMatchedBlock(RNBlockControl bc, ref Stack<RNBlockControl> stack, 
		ref CrushBlockSet<RNLayeredBlockControl> layeredBlocks, int x, int y)
	{
		RNLayeredBlockControl curLayeredBlock = null;
		
		RNBlockControl  cur = RNBlockControl.Get(x, y);


		int color = bc.ColorType;
		if (cur != null && (bc.BlockType == RNBlockControl.BLOCK_TYPE.ITEM))
		{
			if (cur.BlockType == RNBlockControl.BLOCK_TYPE.ITEM)
			{
				stack.Push(cur);
			}
		}
		else if (cur != null && cur.BlockType != RNBlockControl.BLOCK_TYPE.ITEM &&
				 !cur.IsDamagedByNeighbor && color > 0 && cur.ColorType == color)
		{
			curLayeredBlock = RNLayeredBlockControl.Get(x , y);

			if (curLayeredBlock != null && curLayeredBlock.BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE)
			{
				if (!layeredBlocks.Contains(curLayeredBlock))
					layeredBlocks.Add(curLayeredBlock);
				return;
			}
			else
			{
				stack.Push(cur);
				return;
			}

		}
		else if (cur != null && bc.BlockType == RNBlockControl.BLOCK_TYPE.COMBINATION &&
				 cur.BlockType == bc.BlockType && bc.BlockCombination == cur.BlockCombination && bc.Life == cur.Life)
		{
			
			curLayeredBlock = RNLayeredBlockControl.Get(x , y);

			if (curLayeredBlock != null && curLayeredBlock.BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE)
			{
				if (!layeredBlocks.Contains(curLayeredBlock))
					layeredBlocks.Add(curLayeredBlock);
				return;
			}
			else
			{
				stack.Push(cur);
				return;
			}
		}
	}

	/// <summary>
	/// Collects blockers beside the crushed blocks that are damaged by neighbors and are colorless
	/// or share the color of the crushed block next to them.
	/// </summary>
	public CrushBlockSet<RNBlockControl> GetNeighborBlocker(CrushBlockSet<RNBlockControl> crushSet)
	{
		Debugger.Assert(crushSet.Count != 0);
		CrushBlockSet<RNBlockControl> neighborSet = new CrushBlockSet<RNBlockControl>();
		for (int i = 0, cnt = crushSet.Count; i < cnt; i++)
		{
			RNBlockControl cbc = crushSet[i];

			for (int offset = -1; offset <= 1; offset += 2)
			{
				RNBlockControl c = RNBlockControl.Get(cbc.X + offset, cbc.Y);

				if (c != null && c.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER && c.IsDamagedByNeighbor)
				{
					if (c.ColorType == 0 || c.ColorType == cbc.ColorType)
						neighborSet.Add(c);
				}
				c = RNBlockControl.Get(cbc.X , cbc.Y + offset);
				if (c != null && c.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER && c.IsDamagedByNeighbor)
				{
					if (c.ColorType == 0 || c.ColorType == cbc.ColorType)
						neighborSet.Add(c);
				}
			}
		}
		return neighborSet;
	}

	/// <summary>
	/// Every block in the square of side 2*distance+1 around bc, bc included: distance 1 is 3x3,
	/// distance 3 is 7x7. Cells without a block are left out.
	/// </summary>
	public CrushBlockSet<RNBlockControl> GetNeighboringBlocks(RNBlockControl bc, int distance)
	{
		Debugger.Assert(bc != null);
		CrushBlockSet<RNBlockControl> crushSet = new CrushBlockSet<RNBlockControl>();

		for (int x = -distance; x <= distance; x++)
		{
			for (int y = -distance; y <= distance; y++)
			{
				RNBlockControl  radiusBc = RNBlockControl.Get(bc.X + x, bc.Y + y);

				if (radiusBc != null)
				{
					crushSet.Add(radiusBc);
				}
			}
		}

		return crushSet;
	}


	/// <summary>
	/// The up to four blocks directly beside bc.
	/// </summary>
	CrushBlockSet<RNBlockControl> GetUpDownLeftAndRight(RNBlockControl bc)
	{
		Debugger.Assert(bc != null);
		CrushBlockSet<RNBlockControl> crushSet = new CrushBlockSet<RNBlockControl>();

		for (int direction = -1; direction <= 1; direction += 2)
		{
			RNBlockControl radiusBc = RNBlockControl.Get(bc.X + direction , bc.Y );

			if (radiusBc != null)
			{
				crushSet.Add(radiusBc);
			}

			radiusBc = RNBlockControl.Get(bc.X , bc.Y + direction );

			if (radiusBc != null)
			{
				crushSet.Add(radiusBc);
			}
		}
		return crushSet;
	}

	/// <summary>
	/// bc first, then the blocks of its column (or row) in pairs moving outward; the distance
	/// covers the far edge. Cells without a block are left out.
	/// </summary>
	List<RNBlockControl> GetBlocksByShootingstarItem(RNBlockControl bc, bool isCol)
	{
		List<RNBlockControl> crushSet = new List<RNBlockControl>();
		crushSet.Add(bc);

		if (isCol)
		{
			int distance = Mathf.Max(bc.Y , RNAccessOption.CELL_Y - bc.Y );

			RNBlockControl up = null;
			RNBlockControl down = null;

			for (int i = 1; i <= distance; i++)
			{
				up = RNBlockControl.Get(bc.X , bc.Y + i);
				down = RNBlockControl.Get(bc.X , bc.Y - i);

				if (up != null)
				{
					crushSet.Add(up);
				}

				if (down != null)
				{
					crushSet.Add(down);
				}
			}
		}
		else
		{
			int distance = Mathf.Max(bc.X, RNAccessOption.CELL_Y - bc.X);

			RNBlockControl right = null;
			RNBlockControl left = null;

			for (int i = 1; i <= distance; i++)
			{
				right = RNBlockControl.Get(bc.X + i, bc.Y);
				left = RNBlockControl.Get(bc.X - i, bc.Y);

				if (right != null)
				{
					crushSet.Add(right);
				}

				if (left != null)
				{
					crushSet.Add(left);
				}
			}
		}
		return crushSet;
	}

	/// <summary>
	/// bc first, then its full row and column in rings moving outward.
	/// </summary>
	List<RNBlockControl> GetBlocksByShootingstarItem(RNBlockControl bc)
	{
		List<RNBlockControl> crushSet = new List<RNBlockControl>();
		crushSet.Add(bc);
		int[] distanceArray = new int[4] { bc.Y , RNAccessOption.CELL_Y - bc.Y , bc.X , RNAccessOption.CELL_X - bc.X  };
		int distance = Mathf.Max(distanceArray);

		RNBlockControl up = null;
		RNBlockControl down = null;
		RNBlockControl right = null;
		RNBlockControl left = null;


		for (int i = 1; i <= distance; i++)
		{
			up = RNBlockControl.Get(bc.X , bc.Y + i);
			down = RNBlockControl.Get(bc.X , bc.Y - i);
			right = RNBlockControl.Get(bc.X + i, bc.Y );
			left = RNBlockControl.Get(bc.X - i, bc.Y );

			if (up != null)
			{
				crushSet.Add(up);
			}

			if (down != null)
			{
				crushSet.Add(down);
			}

			if (right != null)
			{
				crushSet.Add(right);
			}

			if (left != null)
			{
				crushSet.Add(left);
			}
		}
		return crushSet;
	}

	/// <summary>
	/// bc first, then bands three cells wide along its row and column out to the edges.
	/// </summary>
	List<RNBlockControl> GetBlocksByShootingstarAndBigbang(RNBlockControl bc)
	{
		List<RNBlockControl> crushSet = new List<RNBlockControl>();
		crushSet.Add(bc);
		int[] distanceArray = new int[4] { bc.Y , RNAccessOption.CELL_Y - bc.Y , bc.X , RNAccessOption.CELL_X - bc.X  };
		int distance = Mathf.Max(distanceArray);

		RNBlockControl top = null;
		RNBlockControl bottom = null;
		RNBlockControl right = null;
		RNBlockControl left = null;


		for (int i = 1; i <= distance; i++)
		{
			for (int j = -1; j < 2; j++)
			{
				top = RNBlockControl.Get(bc.X + j, bc.Y + i);

				if (top != null)
				{
					crushSet.Add(top);
				}
			}

			for (int j = -1; j < 2; j++)
			{
				bottom = RNBlockControl.Get(bc.X + j, bc.Y - i);
				if (bottom != null)
				{
					crushSet.Add(bottom);
				}
			}

			for (int j = -1; j < 2; j++)
			{
				right = RNBlockControl.Get(bc.X + i, bc.Y + j);

				if (right != null)
				{
					crushSet.Add(right);
				}
			}

			for (int j = -1; j < 2; j++)
			{
				left = RNBlockControl.Get(bc.X - i, bc.Y + j);

				if (left != null)
				{
					crushSet.Add(left);
				}
			}
		}
		return crushSet;
	}

	#endregion RoyalNong_Action

	/// <summary>
	/// Teleport stages move blocks along the teleport paths; other stages drop each column straight
	/// down. Returns whether anything moved.
	/// </summary>
	bool DropBlocks()
	{
		bool dropped = false;
		if(isTelePortStage)
		{
			dropped = this.DropBlocksTeleportStage();
		}
		else
		{
			dropped = this.DropBlocksNotTeleportStage();
		}

		return dropped;
	}

	/// <summary>
	/// Per column from y 0 upward, counts empty cells; a caged or fixed block resets the count and
	/// acts as a floor. Each free block moves down by the count, less any EMPTY layer cells at the
	/// landing spot. Example: y0 and y1 empty, block at y2 moves to y0; if y0 has an EMPTY layer it
	/// moves to y1.
	/// </summary>
	bool DropBlocksNotTeleportStage()
	{
		bool dropped = false;
		// The fast UFO-combo chain drops blocks four times faster.
		float moveSpeed = (isAnimateItemFast) ? 0.05f : BLOCK_DROP_SPEED;
		for (int i = RNAccessOption.CELL_X - 1 ; i >= 0; i--) //bottom row is 0
		{
			int empty = 0;
			for (int j = 0; j < RNAccessOption.CELL_Y; j++)
			{
				RNBlockControl bc = RNBlockControl.Get(i, j);
				RNLayeredBlockControl lbc = RNLayeredBlockControl.Get(i, j);
				if (bc == null)
				{
					empty++;
					continue;
				}
				else if (lbc != null && lbc.BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE)
				{
					empty = 0;
					continue;
				}
				else if (bc.IsFixed)
				{
					empty = 0;
					continue;
				}

				lbc = RNLayeredBlockControl.Get(i, j - empty);
				while (empty > 0 && (lbc != null && lbc.BlockType == RNLayeredBlockControl.BLOCK_TYPE.EMPTY))
				{
					empty--;
					lbc = RNLayeredBlockControl.Get(i, j - empty);
				}

				if (empty > 0)
				{
					bc.MoveTo(i, j - empty, moveSpeed, true);
					dropped = true;
				}
			}
		}
		return dropped;
	}

	/// <summary>
	/// Runs one pass per idle period; isTeleporting stays set until Update sees IDLE. Blocks are
	/// taken path cells first; lastBlock is the block found scanning back from the end of that list
	/// that is neither fixed nor caged, and every free uncaged block is asked to move with it as
	/// reference.
	/// </summary>
	bool DropBlocksTeleportStage()
	{
		bool dropped = false;

		if(isTeleporting == false)
		{
			isTeleporting = true;
			List<RNBlockControl> remainBlocks = GetRemainBlocksForTeleportStage();
		
			RNBlockControl lastBlock = new RNBlockControl();

			for (int i = 1; i < remainBlocks.Count; i++)
			{
				lastBlock = remainBlocks[remainBlocks.Count - i];

				RNLayeredBlockControl layeredBc = RNLayeredBlockControl.blocks[lastBlock.X, lastBlock.Y];

				if (!lastBlock.IsFixed && (layeredBc == null || layeredBc.BlockType != RNLayeredBlockControl.BLOCK_TYPE.CAGE))
				{
					break;
				}
			}

			foreach (RNBlockControl bc in remainBlocks)
			{
				RNLayeredBlockControl layeredBc = RNLayeredBlockControl.blocks[bc.X, bc.Y];
				if (bc != null && !bc.IsFixed)
				{
					if (layeredBc == null)
					{
						dropped |= bc.MoveDownForTeleportStage(lastBlock);
					}
					else if (layeredBc.BlockType != RNLayeredBlockControl.BLOCK_TYPE.CAGE)
					{
						dropped |= bc.MoveDownForTeleportStage(lastBlock);
					}
				}
			}
		}
		else
		{
			dropped = false;
		}

		return dropped;
	}

	/// <summary>
	/// Blocks on the teleport paths in path order, followed by every other block column by column,
	/// each listed once.
	/// </summary>
	public List<RNBlockControl> GetRemainBlocksForTeleportStage()
	{
		List<RNBlockControl> remainBlocks = new List<RNBlockControl>();

		for (int i = 0; i < teleportPathList.Count; i++)
		{
			List<TeleportPath> teleportPath = teleportPathList[i];

			for (int j = 0; j < teleportPath.Count; j++)
			{
				RNBlockControl bc = RNBlockControl.Get(teleportPath[j].x, teleportPath[j].y);

				if (bc != null)
				{
					remainBlocks.Add(bc);
				}
			}
		}

		for (int x = 0; x < RNAccessOption.CELL_X; x++)
		{
			for (int y = 0; y < RNAccessOption.CELL_Y; y++)
			{
				RNBlockControl bc = RNBlockControl.Get(x, y);

				if (bc != null && !remainBlocks.Contains(bc))
				{
					remainBlocks.Add(bc);
				}
			}
		}
		return remainBlocks;
	}

	/// <summary>
	/// Finds the teleporter whose in number (inOrOut true) or out number (false) equals
	/// teleportNum, scanning from the last column; null when none matches.
	/// </summary>
	public TeleportManager GetPartnerTeleport(bool inOrOut, int teleportNum)
	{
		if(inOrOut)
		{
			for(int x = RNAccessOption.CELL_X - 1; x >= 0; x--)
			{
				for(int y = 0; y < RNAccessOption.CELL_Y; y++)
				{
					if(teleportManagerList[x, y]!=null && teleportManagerList[x, y].myInTeleNumber==teleportNum)
					{
						return teleportManagerList[x, y];
					}
				}
			}
		}
		else
		{
			for(int x = RNAccessOption.CELL_X - 1; x >= 0; x--)
			{
				for(int y = 0; y < RNAccessOption.CELL_Y; y++)
				{
					if(teleportManagerList[x, y]!=null && teleportManagerList[x, y].myOutTeleNumber==teleportNum)
					{
						return teleportManagerList[x, y];
					}
				}
			}
		}

		return null; 
	}

	/// <summary>
	/// Only on levels without regeneration: an empty column pulls in the nearest column to its
	/// right whose y 0 cell has a block. Example: column 2 empty, column 3 empty, column 4 with a
	/// block at y 0 moves column 4 into column 2.
	/// </summary>
	bool SweepBlocks()
	{
		bool sweeped = false;
		//Regeneration 이 없을 경우에만 수행

		if (!levelData.isRegeneration)
		{
			for (int i = 0; i < RNAccessOption.CELL_X ; i++)
			{
				if (this.IsColumnEmpty(i) == true)
				{
					for (int j = i + 1; j < RNAccessOption.CELL_X ; j++)
					{
						if (RNBlockControl.Get(j, 0) != null)
						{
							sweeped = true;
							this.SweepColumn(j, i);
							break;
						}
					}
				}
			}
		}
		return sweeped;
	}

	bool IsColumnEmpty(int col)
	{
		for (int i = 0; i < RNAccessOption.CELL_Y; i++)
		{
			if (RNBlockControl.Get(col, i) != null)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Moves every block of column fromX into column toX at the same y.
	/// </summary>
	void SweepColumn(int fromX, int toX)
	{
		RNBlockControl bc;
		for (int y = 0; y < RNAccessOption.CELL_Y ; y++)
		{
			bc = RNBlockControl.Get(fromX, y);
			if(bc!=null)
				bc.MoveTo(toX, y, BLOCK_DROP_SPEED, false);
		}
	}

	/// <summary>
	/// Penguins score SCORE_BEAR. Other groups score n*n*weight plus (n-2)*weight for n above 2,
	/// rounded down to tens. Example: 5 blocks at weight 12 gives 300+36=336, stored as 330; 2
	/// blocks give 48, stored as 40; 5 blocks in the bonus give 150+18=168, stored as 160.
	/// </summary>
	void ComputeScore(int blockCount, RNBlockControl bc, bool isClearBonus = false)
	{
		int score = 0;
		if (bc.BlockType == RNBlockControl.BLOCK_TYPE.PENGUIN)
		{
			score = SCORE_BEAR;
		}
		else
		{

			int weight = isClearBonus ? SCORE_WEIGHT_FOR_BONUS : SCORE_WEIGHT;
			score = blockCount * blockCount * weight;
			
			if (blockCount > 2)
				score += (blockCount - SCORE_BONUS_START_BLOCK_COUNT) * weight;

			score = (score / 10) * 10;
		}
		stageScore += score;
		clearMission.UpdateScore(stageScore);

		if (onComputeScore != null)
			onComputeScore(score, bc);
	}

	/// <summary>
	/// A block counts toward the mission, with the current score, only at life 0 or when forced;
	/// cakes are always forced.
	/// </summary>
	void UpdateBlockTargetBoard(int score, RNBlockControl bc, bool isForce = false)
	{
		if (bc.BlockBlocker == RNBlockControl.BLOCK_BLOCKER.CAKE)
			isForce = true;
		
		if (bc.Life == 0 || isForce)
		{
			clearMission.UpdateBlockWithScore(score, bc.BlockNum, 1);
			ReduceAliveCount(bc.BlockNum);
		}
	}

	/// <summary>
	/// Blockers count at life 0 or when forced. Cakes are forced while their manager's
	/// maxCountAtOnce is not negative and its count is not over; popcorn and dark stardust always
	/// count.
	/// </summary>
	void UpdateBlockerTargetBoard(RNBlockControl bc, bool isForce = false)
	{
		if (bc.BlockBlocker == RNBlockControl.BLOCK_BLOCKER.CAKE || bc.BlockBlocker == RNBlockControl.BLOCK_BLOCKER.COLOR_CAKE)
		{
			if (bc.cake.myManager.maxCountAtOnce >= 0 && !bc.cake.myManager.isCountOver)
				isForce = true;
		}

		if (bc.BlockBlocker == RNBlockControl.BLOCK_BLOCKER.POPCORN || bc.BlockBlocker == RNBlockControl.BLOCK_BLOCKER.STARDUST_DARK)
		    isForce = true;

		if (bc.Life == 0 || isForce)
		{
			clearMission.UpdateBlocker(bc.BlockNum, 1);
			ReduceAliveCount(bc.BlockNum);
		}
	}

	/// <summary>
	/// A layer block counts toward the mission only once its life reaches 0 or when forced.
	/// </summary>
	void UpdateLayerdBlockTartgetBoard(RNLayeredBlockControl lbc, bool isForce = false)
	{
		if (lbc.Life == 0 || isForce)
		{
			clearMission.UpdateLayer(lbc.BlockNum, 1);
		}
	}

	/// <summary>
	/// Merges every other combination block of the group into bc, hitting layers on their cells;
	/// each merge lowers the alive count of block 59 when bc is that block. bc then runs its own
	/// check, with a callback that sets POP, and is counted 0.7s later.
	/// </summary>
	IEnumerator CoCombineBlocks(List<RNBlockControl> _crushSet, RNBlockControl bc, Action callback = null)
	{
		Vector3 bcPos = bc.transform.position;
		bcPos.z -= 0.1f;
		for (int i = 0, cnt = _crushSet.Count; i < cnt; ++i)
		{
			if (_crushSet[i] == bc)
				continue;
			RNLayeredBlockControl lbc = RNLayeredBlockControl.Get(_crushSet[i].X, _crushSet[i].Y);
			if (lbc != null)
			{
				lbc.Crush(clearMission.GetBlockerIcon(-lbc.BlockNum));
				if (clearMission.IsContainClearLayer)
				{
					UpdateLayerdBlockTartgetBoard(lbc);
				}
			}
			_crushSet[i].MergeCombination(bcPos);

			if (bc.BlockNum == 59)
				ReduceAliveCount(59);
		}

		bc.CheckBlockRangeBeforeMoonCombination(clearMission.GetBlockerIcon(bc.BlockNum), () => { State = STATE.POP; });
		yield return new WaitForSeconds(0.7f);
		UpdateBlockerTargetBoard(bc);
		if (callback != null)
			callback();
	}

	/// <summary>
	/// Counts every block of the item group, origin included, as mission progress; the others merge
	/// toward the origin and raise blockCount.
	/// </summary>
	IEnumerator CoMergeBlockItem(List<RNBlockControl> _crushSet, RNBlockControl bc)
	{
		Vector3 bcPos = bc.transform.position;
		bcPos.z -= 0.1f;
		for (int i = 0, cnt = _crushSet.Count; i < cnt; ++i)
		{
			clearMission.UpdateBlocker(_crushSet[i].BlockNum, 1);
			if (_crushSet[i] == bc)
				continue;
			++blockCount;

			_crushSet[i].Merge(bcPos);
		}
		clearMission.UpdateMissionUI();
		yield return new WaitForSeconds(0.5f);
	}
	
	/// <summary>
	/// Turns a group of five or more into an item at bc. Plain blocks merge, blockers are destroyed
	/// and counted, other types crash; bc itself is cleared of its bomb or cube. After crushSpeed,
	/// bc becomes 23 plus its color at 9 or more counted blocks, 23 at 7 or 8, 22 when no other
	/// block stands in its column, else 21 or 22 at random. Example: 7 plain blocks give 23.
	/// </summary>
	IEnumerator CoMergeBlock(List<RNBlockControl> _crushSet, float crushSpeed, RNBlockControl bc, Action<int> callback = null)
	{
		int crushCnt = _crushSet.Count;
		Vector3 bcPos = bc.transform.position;
		bcPos.z -= 0.1f;
		int count = 0;
		for (int i = 0, cnt = _crushSet.Count; i < cnt; ++i)
		{
			// Crushed blocks leave prevCrushSet so later touches on them are accepted.
			if (prevCrushSet.Contains(_crushSet[i]))
			{
				prevCrushSet.Remove(_crushSet[i]);
			}
			
			RNLayeredBlockControl lbc = RNLayeredBlockControl.Get(_crushSet[i].X, _crushSet[i].Y);
			
			// Layers under blockers are left for the blocker's own handling.
			if (lbc != null && _crushSet[i].BlockType != RNBlockControl.BLOCK_TYPE.BLOCKER)
			{
				lbc.Crush(clearMission.GetBlockerIcon(-lbc.BlockNum));
				if (clearMission.IsContainClearLayer)
				{
					UpdateLayerdBlockTartgetBoard(lbc);
				}
			}
			
			if (_crushSet[i] == bc)
			{
				if (bc.BlockType != RNBlockControl.BLOCK_TYPE.BLOCK)
					UpdateBlockerTargetBoard(_crushSet[i], true);
				if (_crushSet[i].BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER)
				{
					if (_crushSet[i].BlockBlocker == RNBlockControl.BLOCK_BLOCKER.MOVEBOMB)
						_crushSet[i].RemoveMoveBomb(true);
					else if (_crushSet[i].BlockBlocker == RNBlockControl.BLOCK_BLOCKER.SHININGCUBE)
						_crushSet[i].RemoveShiningCube(true);
					else if (_crushSet[i].BlockBlocker == RNBlockControl.BLOCK_BLOCKER.AURORABOMB)
						_crushSet[i].RemoveAurora(true);
				}
				++count;
			}
			else
			{
				if (_crushSet[i].BlockType == RNBlockControl.BLOCK_TYPE.BLOCK)
				{
					_crushSet[i].Merge(bcPos);
					++count;
				}
				else if (_crushSet[i].BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER)
				{
					++count;
					_crushSet[i].DestroyBlocker(clearMission.GetBlockerIcon(_crushSet[i].BlockNum));
					UpdateBlockerTargetBoard(_crushSet[i]);
				}
				else
				{
					_crushSet[i].Crash(itemMode, lbc != null, clearMission.GetBlockerIcon(_crushSet[i].BlockNum));
				}
				PlayPopSound(i+1);
			}
		}
		yield return new WaitForSeconds(crushSpeed);

		int tempX = bc.X;
		int tempY = bc.Y;
		bc.Reset();

		if (count >= 9)
		{
			BMSoundHelper.Play("create_9match", false, 1f);
			bc.Init(tempX, tempY, (byte)(bc.ColorType + 23), 0);
			bc.PlayChangeEffect();
		}
		else if (count >= 7)
		{
			BMSoundHelper.Play("create_5_8match", false, 1f);
			bc.Init(tempX, tempY, 23, 0);
			bc.PlayChangeEffect();
		}
		else
		{
			BMSoundHelper.Play("create_5_8match", false, 1f);
			bool isLowestBlock = true;
			// Lowest only when every block in bc's column belongs to the group.
			for (int i = 0; i < RNAccessOption.CELL_Y ; ++i)
			{
				RNBlockControl obc = RNBlockControl.Get(tempX, i);
				if (_crushSet.Contains(obc) || obc == null)
					continue;
				isLowestBlock = false;
				break;
			}
			if (isLowestBlock)
			{
				bc.Init(tempX, tempY, 22, 0);
				bc.PlayChangeEffect();
			}
			else
			{
				bc.Init(tempX, tempY, (byte)UnityEngine.Random.Range(21, 23), 0);
				bc.PlayChangeEffect();
			}
		}
		clearMission.UpdateBombGen(bc.BlockNum, 1);
		clearMission.UpdateMissionUI();
		if (prevCrushSet.Contains(bc))
		{
			prevCrushSet.Remove(bc);
		}
		State = STATE.POP;

		if (callback != null)
			callback(crushCnt);
	}

	/// <summary>
	/// Crushes the group in waves: the first block, then its neighbors still in the group, and so
	/// on, waiting crushSpeed after each wave and playing a rising combo sound. Blocks whose X and
	/// Y are both negative are dropped without crushing. Sets POP and reports the group size at the
	/// end.
	/// </summary>
	IEnumerator CoCrushBlockSpread(List<RNBlockControl> _crushSet, float crushSpeed, RNBlockControl bc, Action<int> callback = null)
	{
		int crushCnt = _crushSet.Count;
		List<RNBlockControl> spreadList = new List<RNBlockControl>();
		List<RNBlockControl> nextSpreadList = new List<RNBlockControl>();
		int spreadStep =0;
		while (_crushSet.Count > 0)
		{
			if (prevCrushSet.Contains(_crushSet[0]))
			{
				prevCrushSet.Remove(_crushSet[0]);
			}

			if (_crushSet[0].X < 0 && _crushSet[0].Y < 0)
			{
				_crushSet.Remove(_crushSet[0]);
			}
			else
			{
				if (spreadList.Count == 0)
					spreadList.Add(_crushSet[0]);

				foreach (RNBlockControl cur in spreadList)
				{
					if (prevCrushSet.Contains(cur))
					{
						prevCrushSet.Remove(cur);
					}

					_crushSet.Remove(cur);

					RNBlockControl left = RNBlockControl.Get(cur.X - 1, cur.Y);
					RNBlockControl right = RNBlockControl.Get(cur.X + 1, cur.Y);
					RNBlockControl top = RNBlockControl.Get(cur.X , cur.Y + 1);
					RNBlockControl bottom = RNBlockControl.Get(cur.X , cur.Y - 1);

					if (left != null && _crushSet.Contains(left))
						nextSpreadList.Add(left);
					if (right != null && _crushSet.Contains(right))
						nextSpreadList.Add(right);
					if (top != null && _crushSet.Contains(top))
						nextSpreadList.Add(top);
					if (bottom != null && _crushSet.Contains(bottom))
						nextSpreadList.Add(bottom);
					PlayPopSound(spreadStep + 1);
					RNLayeredBlockControl lbc = RNLayeredBlockControl.Get(cur.X , cur.Y );
					if (lbc != null)
					{
						lbc.Crush(clearMission.GetBlockerIcon(-lbc.BlockNum));
						if (clearMission.IsContainClearLayer)
						{
							UpdateLayerdBlockTartgetBoard(lbc);
						}
					}

					if (cur.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER)
					{
						cur.DestroyBlocker(clearMission.GetBlockerIcon(cur.BlockNum));
						UpdateBlockerTargetBoard(cur);
					}
					else
					{
						cur.Crash(itemMode, lbc != null, clearMission.GetBlockerIcon(cur.BlockNum));
					}

					// When the group is used up the last wave does not wait.
					if (_crushSet.Count == 0)
						crushSpeed = 0f;
				}
				// Distinct stops a block shared by two neighbors in the wave from being crushed
				// twice.
				spreadList = nextSpreadList.Distinct().ToList();
				nextSpreadList.Clear();
				++spreadStep;
				yield return new WaitForSeconds(crushSpeed);
			}
		}
		State = STATE.POP;

		if (callback != null)
			callback(crushCnt);
	}

	/// <summary>
	/// Crushes the hammered block, hitting any layer first, under a scene lock. Plain blocks are
	/// counted toward the mission at once; blockers only when their life reaches 0. After 1s it
	/// reports the use and unlocks.
	/// </summary>
	IEnumerator CoCrushHammer(CrushBlockSet<RNBlockControl> _crushSet)
	{
		Scene.Lock();
		// Written to the field so the setter does not run BecomeStable.
		state = STATE.ANIMATE;
		string soundName = "item_magic";
		BMSoundHelper.Play(soundName, false, 1f);

		bool isForce = true;

		foreach (RNBlockControl cur in _crushSet)
		{
			isForce = true;

			RNLayeredBlockControl lbc = RNLayeredBlockControl.Get(cur.X, cur.Y);
			if (lbc != null)
			{
				lbc.Crush(clearMission.GetBlockerIcon(-lbc.BlockNum));
				if (clearMission.IsContainClearLayer)
				{
					UpdateLayerdBlockTartgetBoard(lbc);
				}
				if (cur.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER)
				{
					isForce = false;
					cur.DestroyBlocker(clearMission.GetBlockerIcon(cur.BlockNum));
				}
				else
				{
					cur.Crash(itemMode, true, clearMission.GetBlockerIcon(cur.BlockNum));
				}
			}
			else
			{

				if (cur.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER)
				{
					isForce = false;
					cur.DestroyBlocker(clearMission.GetBlockerIcon(cur.BlockNum));
				}
				else
				{
					cur.Crash(itemMode, false, clearMission.GetBlockerIcon(cur.BlockNum));
				}
			}
			UpdateBlockerTargetBoard(cur, isForce);
		}

		yield return new WaitForSeconds(1f);

		onTouchedBlock(_crushSet.Count);
		State = STATE.POP;
		Scene.SendMessage<RNPlaySceneHandler>("OnCompleteItemUse", itemMode);
		Scene.Unlock();
	}

	/// <summary>
	/// Converts bc into the given item number and fires it on the normal chain. If bc was a mission
	/// target it is counted and plays its gain effect first. The chain's callback reports the item
	/// use and unlocks the scene.
	/// </summary>
	IEnumerator CoCrushInGameItem(RNBlockControl bc, int blockNum)
	{
		Scene.Lock();
		state = STATE.ANIMATE;
		List<RNBlockControl> crushList = null;
		List<RNBlockControl> items = new List<RNBlockControl>();
		List<RNBlockControl> visited = new List<RNBlockControl>();
		int animateBlockCountAtOnce = 1;

		GameObject target = clearMission.GetBlockerIcon(bc.BlockNum);

		if (target != null)
		{
			UpdateBlockTargetBoard(stageScore, bc);
			bc.PlayGainedMission(target);
		}

		int tempX = bc.X; int tempY = bc.Y;
		bc.Reset();
		bc.Init(tempX, tempY, (byte)blockNum, 0);

		yield return new WaitForSeconds(0.5f);

		accumulationAnimationTime = 0f;
		blockCount = 0;
		waitTime = 0;
		isAnimateItem = true;
		crushList = GetMatchedBlocksByItem(bc, ref animateBlockCountAtOnce);
		if (crushList.Count > 0)
		{
			StartCoroutine(CoActionTouchedBlockItem(crushList, bc, items, visited, animateBlockCountAtOnce, bc.BlockItem, false, false, null, () =>
			{
				State = STATE.POP;

				onTouchedBlock(crushList.Count);
				Scene.SendMessage<RNPlaySceneHandler>("OnCompleteItemUse", itemMode);
				Scene.Unlock();
			}));
		}
	}

	/// <summary>
	/// Runs once per change in TouchCnt; every aurora bomb whose life has run out recolors its 3x3
	/// area.
	/// </summary>
	public void AnimationAurora()
	{
		if (prevTouchCnt == TouchCnt)
			return;
		prevTouchCnt = TouchCnt;
		List<RNBlockControl> auroraList = RNBlockControl.aurorabombs;
		for (int i = 0, count = auroraList.Count; i < count; ++i)
		{
			if (auroraList[i].Life <= 0)
			{
				CrushBlockSet<RNBlockControl> targetList = GetNeighboringBlocks(auroraList[i], 1);
				StartCoroutine(CoEffectAurora(targetList, auroraList[i]));
				stateElpSec = 0;
			}
		}
	}

	/// <summary>
	/// Gives the bomb and the plain blocks around it random colors from 1 to the last BLOCK_COLOR
	/// value. Because the area is listed column by column, a color may not equal entry i-1 (the
	/// cell below in the same column) or, from the fourth entry, entry i-3 (same row, previous
	/// column), when all nine cells exist.
	/// </summary>
	IEnumerator CoEffectAurora(CrushBlockSet<RNBlockControl> _crushSet, RNBlockControl _touchedBlock)
	{
		state = STATE.ANIMATE;
		string soundName = "item_magic";
		BMSoundHelper.Play(soundName, false, 1f);

		int colorCount = System.Enum.GetNames(typeof(RNBlockControl.BLOCK_COLOR)).Length;
		int color = UnityEngine.Random.Range(1, colorCount);

		for (int i = 0, cnt = _crushSet.Count; i < cnt; ++i)
		{
			if (_crushSet[i] != _touchedBlock && _crushSet[i].BlockType != RNBlockControl.BLOCK_TYPE.BLOCK)
				continue;

			while (true)
			{
				color = UnityEngine.Random.Range(1, colorCount);
				if (0 < i && i <= 2 && _crushSet[i - 1].ColorType == color)
					continue;
				else if (i > 2 && (_crushSet[i - 3].ColorType == color || _crushSet[i - 1].ColorType == color))
					continue;
				else
					break;
			}
			if (_crushSet[i] == _touchedBlock)
			{
				_crushSet[i].AnimationAurora(color);
			}
			else
			{
				_crushSet[i].ChangeColor(color, ITEM_MODE.NONE);
			}
		}

		yield return new WaitForSeconds(1.2f);
		State = STATE.POP;
	}

	/// <summary>
	/// Polls every 0.5s until item animations end or about 3s pass, then reports the outcome. A
	/// clear ends the stage; otherwise running out of moves checks the mission once more and
	/// reports a win or a move-count loss. Move bombs with no life left then explode, each under
	/// its own lock, and aurora bombs get their turn.
	/// </summary>
	IEnumerator CoWaitAnimationTime(bool isClear)
	{
		float clearWaitTime = 0;
		Scene.Lock();
		while (true)
		{
			if (!isAnimateItem || clearWaitTime > 3)
				break;
			yield return new WaitForSeconds(0.5f);
			clearWaitTime += 0.5f;
		}
		yield return new WaitForSeconds(0.1f);
		Scene.Unlock();
		if (isClear)
		{
			endStage = true;
			RNBlockControl.StopAnimationAllBomb();
			if (onClearStage != null)
				onClearStage(true, FAIL_TYPE.NONE);
		}
		else
		{
			if (touchLimit > 0 && TouchCnt <= 0)
			{
				isClear = clearMission.IsClearStage();
				if (isClear)
				{
					endStage = true;
					RNBlockControl.StopAnimationAllBomb();
					if (onClearStage != null)
						onClearStage(true, FAIL_TYPE.NONE);
				}
				else
				{
					if (onClearStage != null)
						onClearStage(false, FAIL_TYPE.MOVE_COUNT);
				}
			}
			List<RNBlockControl> moveBombs = RNBlockControl.movebombs;
			int explodedCount = 0;
			for (int i = 0, cnt = moveBombs.Count; i < cnt; ++i)
			{
				if (moveBombs[i].Life <= 0)
				{
					Scene.Lock();
					moveBombs[i].AnimationExplosion(OnCompleteAnimationExplosion);
					explodedCount++;
					isClear = false;
				}
			}

			AnimationAurora();
		}
		SetBlockState();
	}


	/// <summary>
	/// Runs when the board settles into IDLE. It checks for a clear only after at least one move,
	/// and ends the stage once touchLimit is used up; CoWaitAnimationTime reports the outcome. Cake
	/// managers are reset to 2 hits each, and a null entry stops the reset.
	/// </summary>
	public void BecomeStable(bool _state)
	{
		bool isClear = false;
		if (this.UsedTouchCnt == 0)
			isClear = false;
		else
			isClear = clearMission.IsClearStage();
		
		if (onBecomeStable != null)
			onBecomeStable(_state);
		/// animation이 보이도록 ...
		if (gameObject.activeSelf)
			StartCoroutine(CoWaitAnimationTime(isClear));

		if (isClear)
		{
			endStage = true;
		}
		else if (touchLimit > 0 && TouchCnt <= 0 && !isClear)
		{
			endStage = true;
		}
		if (cakeManagerList.Count > 0)
		{
			foreach (var item in cakeManagerList)
			{
				if (item == null)
					return;
				item.maxCountAtOnce = 2;
			}
		}
	}

	/// <summary>
	/// Reports a move-bomb loss only if the stage is not already decided, then marks it decided so
	/// further explosions report nothing.
	/// </summary>
	void OnCompleteAnimationExplosion()
	{
		if (!endStage)
		{
			if (onClearStage != null)
				onClearStage(false, FAIL_TYPE.MOVEBOMB);
			endStage = true;
		}
	}

	/// <summary>
	/// Every block on the board, column by column, or row by row with isRowCheckFirst. With
	/// isRandomOrder the same blocks are re-added in the order ExecuteForEachRandomIndex gives.
	/// </summary>
	public List<RNBlockControl> GetRemainBlocks(bool isRandomOrder = false, bool isRowCheckFirst = false)
	{
		List<RNBlockControl> remainBlocks = new List<RNBlockControl>();
		if (isRandomOrder)
		{
			List<RNBlockControl> tempBlocks = new List<RNBlockControl>();
			if (isRowCheckFirst)
			{
				for (int i = 0; i < RNAccessOption.CELL_Y; ++i)
				{
					for (int j = 0; j < RNAccessOption.CELL_X; ++j)
					{
						RNBlockControl bc = RNBlockControl.Get(j, i);
						if (bc != null)
							tempBlocks.Add(bc);
					}
				}
			}
			else
			{
				for (int i = 0; i < RNAccessOption.CELL_X; ++i)
				{
					for (int j = 0; j < RNAccessOption.CELL_Y; ++j)
					{
						RNBlockControl bc = RNBlockControl.Get(i, j);
						if (bc != null)
							tempBlocks.Add(bc);
					}
				}
			}


			BMTool.ExecuteForEachRandomIndex(0, tempBlocks.Count - 1, (i) =>
			{
				remainBlocks.Add(tempBlocks[i]);
				return true;
			});
		}
		else if (isRowCheckFirst)
		{
			for (int i = 0; i < RNAccessOption.CELL_Y; ++i)
			{
				for (int j = 0; j < RNAccessOption.CELL_X; ++j)
				{
					RNBlockControl bc = RNBlockControl.Get(j, i);

					if (bc != null)
					{
						remainBlocks.Add(bc);
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < RNAccessOption.CELL_X; ++i)
			{
				for (int j = 0; j < RNAccessOption.CELL_Y; ++j)
				{
					RNBlockControl bc = RNBlockControl.Get(i, j);

					if (bc != null)
					{
						remainBlocks.Add(bc);
					}
				}
			}
		}

		return remainBlocks;
	}

	/// <summary>
	/// Every layer block on the board, column by column.
	/// </summary>
	public List<RNLayeredBlockControl> GetRemainLayeredBlocks()
	{
		List<RNLayeredBlockControl> remainBlocks = new List<RNLayeredBlockControl>();
		for (int i = 0; i < RNAccessOption.CELL_X; ++i)
		{
			for (int j = 0; j < RNAccessOption.CELL_Y; ++j)
			{
				RNLayeredBlockControl bc = RNLayeredBlockControl.Get(i, j);

				if (bc != null)
				{
					remainBlocks.Add(bc);
				}
			}
		}
		return remainBlocks;
	}

	/// <summary>
	/// Zeroes both teleporter maps and the object grid, then crushes and forgets every teleporter
	/// object.
	/// </summary>
	void ResetTeleportList()
	{
		for(int i = 0; i < RNAccessOption.CELL_X; i++)
		{
			for(int j = 0; j < RNAccessOption.CELL_Y; j++)
			{
				inTelePortMap[i, j] = 0;
				outTelePortMap[i, j] = 0; 
				teleportManagerList[i, j] = null;
			}
		}
		
		for(int i = 0; i < teleportList.Count; i++)
		{
			teleportList[i].LogicalCrushBlock();
		}
		
		teleportList.Clear();
	}
	
	/// <summary>
	/// Recolors blocks in the given index order from the color bag, pausing BLOCK_NEXT_SCALE_SPEED
	/// after each group of Count/5 blocks (at least 1). Example: 23 blocks give groups of 4 and
	/// pauses after the 4th, 8th, 12th, 16th and 20th. Then sets POP and reports the item use.
	/// </summary>
	IEnumerator CoChangeBlockColor(CrushBlockSet<RNBlockControl> _blockSet, int[] _randomCrushIndex, float delay = 0f, Action callback = null)
	{
		Debugger.Assert(_blockSet != null, "BoardControl.CoChangeBlockColor : _blockSet is null");
		state = STATE.ANIMATE;
		string soundName = "item_change";
		BMSoundHelper.Play(soundName, false, 1f);

		int groupCount = _blockSet.Count / 5;
		if (groupCount < 1)
			groupCount = 1;

		for (int i = 0; i < _blockSet.Count; ++i)
		{
			int color = this.GetRandomColorIndex(-1);

			_blockSet[_randomCrushIndex[i]].ChangeColor(color);
			_blockSet[_randomCrushIndex[i]].ChangeColorWithAnimation(BLOCK_SCALE_SPEED);
			if (i != 0 && i % groupCount == 0)
				yield return new WaitForSeconds(BLOCK_NEXT_SCALE_SPEED);
		}
		State = STATE.POP;
		Scene.SendMessage<RNPlaySceneHandler>("OnCompleteItemUse", itemMode);

		if (callback != null)
			callback();
	}

	/// <summary>
	/// Plays the combo sound for the step number, capped at 9: combo 12 plays combo9.
	/// </summary>
	void PlayPopSound(int combo)
	{
		string comboNum = combo.ToString();
		if (combo >= 9)
			comboNum = "9";
		BMSoundHelper.Play("combo" + comboNum, false , 1f);
	}
	#region util_func
	/// <summary>
	/// Two groups are the same when they have the same size and, after sorting by Y descending then
	/// X ascending, match cell by cell in position and color. Returns the sorted second group, or
	/// null.
	/// </summary>
	List<RNBlockControl> CompareCrushBlockSet(CrushBlockSet<RNBlockControl> blockSet1, CrushBlockSet<RNBlockControl> blockSet2)
	{
		if (blockSet1.Count == blockSet2.Count)
		{
			List<RNBlockControl> sortedSet1 = blockSet1.ToList();
			sortedSet1.Sort((e1, e2) =>
			{
				if (e1.Y == e2.Y)
					return e1.X.CompareTo(e2.X);
				else
					return e2.Y.CompareTo(e1.Y);
			});
			List<RNBlockControl> sortedSet2 = blockSet2.ToList();
			sortedSet2.Sort((e1, e2) =>
			{
				if (e1.Y == e2.Y)
					return e1.X.CompareTo(e2.X);
				else
					return e2.Y.CompareTo(e1.Y);
			});


			for (int i = 0; i < sortedSet1.Count; ++i)
			{
				RNBlockControl re1 = sortedSet1[i].GetComponent<RNBlockControl>();
				RNBlockControl re2 = sortedSet2[i].GetComponent<RNBlockControl>();

				if (re1.X != re2.X || re1.Y != re2.Y || re1.ColorType != re2.ColorType)
					return null;
			}

			return sortedSet2;
		}
		return null;
	}

	/// <summary>
	/// The first group of the color with at least count blocks, scanning column by column; an empty
	/// list when none qualifies.
	/// </summary>
	public List<RNBlockControl> GetMissionBlocks(int color, int count)
	{
		HashSet<RNBlockControl> biggestSet = new HashSet<RNBlockControl>();

		for (int i = 0; i < RNAccessOption.CELL_X; ++i)
		{
			for (int j = 0; j < RNAccessOption.CELL_Y; ++j)
			{
				RNBlockControl bc = RNBlockControl.Get(i, j);

				if (bc == null)
					continue;

				if (bc.ColorType != color)
					continue;

				object[] arrList = GetMatchedBlocks(bc);
				CrushBlockSet<RNBlockControl> crushSet = (CrushBlockSet<RNBlockControl>)arrList[0];

				if (crushSet.Count >= count)
				{
					biggestSet = crushSet;
					break;
				}
			}
		}
		return biggestSet.ToList();
	}
	#region util_func
	/// <summary>
	/// Returns [number of blocks of that color, size of its largest group].
	/// </summary>
	public int[] MatchedBlockCountByColor(int color)
	{
		HashSet<RNBlockControl> biggestSet = new HashSet<RNBlockControl>();
		int remainCount = 0;
		for (int i = 0; i < RNAccessOption.CELL_X; ++i)
		{
			for (int j = 0; j < RNAccessOption.CELL_Y; ++j)
			{
				RNBlockControl bc = RNBlockControl.Get(i, j);

				if (bc == null)
					continue;

				if (bc.ColorType != color)
					continue;
				++remainCount;
				object[] arrList = GetMatchedBlocks(bc);
				CrushBlockSet<RNBlockControl> crushSet = (CrushBlockSet<RNBlockControl>)arrList[0];

				if (crushSet.Count > biggestSet.Count)
				{
					biggestSet = crushSet;
				}
			}
		}
		return new int[] { remainCount, biggestSet.Count };
	}
	#endregion

	/// <summary>
	/// Every block of the color not damaged by neighbors, items included; used as the UFO's target
	/// list.
	/// </summary>
	public List<RNBlockControl> MatchedBlockByColor(int color)
	{
		List<RNBlockControl> remainBlockListByshootingStar = new List<RNBlockControl>();
		for (int i = 0; i < RNAccessOption.CELL_X; ++i)
		{
			for (int j = 0; j < RNAccessOption.CELL_Y; ++j)
			{
				RNBlockControl bc = RNBlockControl.Get(i, j);

				if (bc == null)
					continue;

				if (bc.IsDamagedByNeighbor == false && bc.ColorType == color)
					remainBlockListByshootingStar.Add(bc);
			}
		}

		return remainBlockListByshootingStar;
	}

	/// <summary>
	/// The largest group on the board; on a tie the one found first, column by column, is kept.
	/// </summary>
	public List<RNBlockControl> GetBiggestMatchedBlocks()
	{
		HashSet<RNBlockControl> biggestSet = new HashSet<RNBlockControl>();
		HashSet<RNBlockControl> containSet = new HashSet<RNBlockControl>();
		for (int i = 0; i < RNAccessOption.CELL_X; ++i)
		{
			for (int j = 0; j < RNAccessOption.CELL_Y; ++j)
			{
				RNBlockControl bc = RNBlockControl.Get(i, j);

				if (bc == null)
					continue;

				if (containSet.Contains(bc))
					continue;

				object[] arrList = GetMatchedBlocks(bc);
				CrushBlockSet<RNBlockControl> crushSet = (CrushBlockSet<RNBlockControl>)arrList[0];

				if (crushSet.Count > biggestSet.Count)
				{
					biggestSet = crushSet;
				}
			}
		}
		return biggestSet.ToList();
	}

	/// <summary>
	/// Predicts what touching each item would hit, using the combo rules when connected items exist
	/// and the single-item rules otherwise. Returns [item group, targets] for the item with the
	/// most targets; two empty lists when there are no items.
	/// </summary>
	public object[] GetBiggestMatchedBlockItems()
	{
		List<RNBlockControl> biggestSetItems = new List<RNBlockControl>();
		List<RNBlockControl> biggestSet = new List<RNBlockControl>();
		List<RNBlockControl> containSet = new List<RNBlockControl>();
		List<RNBlockControl> remainBlockListByshootingStar = new List<RNBlockControl>();

		for (int i = 0; i < RNAccessOption.CELL_X; ++i)
		{
			for (int j = 0; j < RNAccessOption.CELL_Y; ++j)
			{
				RNBlockControl bc = RNBlockControl.Get(i, j);

				if (bc == null)
					continue;

				if (containSet.Contains(bc))
					continue;
				if (bc.BlockType != RNBlockControl.BLOCK_TYPE.ITEM)
					continue;

				object[] arrList = GetMatchedBlocks(bc);
				CrushBlockSet<RNBlockControl> crushSet = (CrushBlockSet<RNBlockControl>)arrList[0];
				List<RNBlockControl> tempSetItems = crushSet.ToList();


				if (tempSetItems.Count > 1)
				{
					int[] itemCount = new int[3];
					int ufoColor = 0;
					for (int k = 0, count = tempSetItems.Count; k < count; k++)
					{
						if (tempSetItems[k].BlockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL ||
							tempSetItems[k].BlockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW)
						{
							itemCount[0]++;
						}
						else if (tempSetItems[k].BlockItem == RNBlockControl.BLOCK_ITEM.BIGBANG)
						{
							itemCount[1]++;
						}
						else if (tempSetItems[k].BlockItem == RNBlockControl.BLOCK_ITEM.UFO)
						{
							ufoColor = tempSetItems[k].ColorType;
							itemCount[2]++;
						}
					}
					if (itemCount[2] >= 2)
					{
						remainBlockListByshootingStar = GetRemainBlocks();
					}
					else if ((itemCount[2] > 0) && ((itemCount[1] > 0) || (itemCount[0] > 0)))
					{
						remainBlockListByshootingStar = MatchedBlockByColor(ufoColor);
					}
					else if (itemCount[1] >= 2)
					{
						remainBlockListByshootingStar = GetNeighboringBlocks(bc, 3).ToList();
					}
					else if (itemCount[1] > 0 && itemCount[0] > 0)
					{
						remainBlockListByshootingStar = GetBlocksByShootingstarAndBigbang(bc);

					}
					else if (itemCount[0] >= 2)
					{

						remainBlockListByshootingStar = GetBlocksByShootingstarItem(bc);
					}
				}
				else
				{
					int animateCountAtOnce = 0;
					remainBlockListByshootingStar = GetMatchedBlocksByItem(tempSetItems[0], ref animateCountAtOnce);
				}
				
				if (biggestSet.Count < remainBlockListByshootingStar.Count)
				{
					biggestSetItems = tempSetItems;
					biggestSet = remainBlockListByshootingStar;
				}
			}
		}
		object[] result = new object[2];
		result[0] = biggestSetItems;
		result[1] = biggestSet;
		return result;
	}

	/// <summary>
	/// Removes the highlight from every block.
	/// </summary>
	public void ResetSelectedBlock()
	{
		List<RNBlockControl> _blocks = this.GetRemainBlocks();
		for (int i = 0; i < _blocks.Count; i++)
		{
			_blocks[i].Select(false);
		}
	}

	/// <summary>
	/// Called once per move: while the stage is undecided, every move bomb and aurora bomb with
	/// life left loses one.
	/// </summary>
	void RefreshBlocker()
	{
		List<RNBlockControl> moveBombs = RNBlockControl.movebombs;
		if (moveBombs.Count > 0)
		{

			if (!endStage)
			{
				for (int i = 0, count = moveBombs.Count; i < count; ++i)
				{
					if (moveBombs[i].Life > 0)
					{
						moveBombs[i].ReduceLife(false);
                    }
				}
			}
		}
		//오로라 
		List<RNBlockControl> aurorabombs = RNBlockControl.aurorabombs;
		if (aurorabombs.Count > 0)
		{
			if (!endStage)
			{
				for (int i = 0, count = aurorabombs.Count; i < count; ++i)
				{
					if (aurorabombs[i].Life > 0)
					{
						aurorabombs[i].ReduceLife(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Gives every shining cube a new color: from the bag, or in simple mode the other color of the
	/// pair (with pair {2,4}, a cube of 2 becomes 4 and any other becomes 2). Group hints are
	/// redrawn 0.7s later when cubes exist.
	/// </summary>
	public void RefreshShiningCube()
	{
		isAnimationShiningCube = true;
		List<RNBlockControl> shiningcube = RNBlockControl.shiningcubes;
		if (shiningcube.Count == 0)
		{
			isAnimationShiningCube = false;
		}
		else
		{
			isAnimationShiningCube = true;
			Invoke("InvokeSetBlockState", 0.7f);
		}
		for (int i = 0, count = shiningcube.Count; i < count; ++i)
		{
			if (!isSimpleShiningCube)
			{
				shiningcube[i].ChangeShiningCubeColor(GetRandomColorIndex(-1));
			}
			else
			{
				if (simpleShiningCubeColorList[0] == shiningcube[i].ColorType)
				{
					shiningcube[i].ChangeShiningCubeColor(simpleShiningCubeColorList[1]);
				}
				else
				{
					shiningcube[i].ChangeShiningCubeColor(simpleShiningCubeColorList[0]);
				}
			}
		}
	}

	/// <summary>
	/// Spreads frozen stars once per move. With freezers, the first call spreads from them; later,
	/// if no star was destroyed since the last check, it spreads from freezers when no star exists
	/// and otherwise from freezers or stars with equal chance. Without freezers, existing stars
	/// spread unless one was destroyed. A destroyed star only moves the baseline down.
	/// </summary>
	public void RefreshFrozenStar()
	{
		if (isItemUsed)
		{
			isItemUsed = false;
			return;
		}
		List<RNBlockControl> frozenstar = RNBlockControl.frozenstars;
		
		if (RNBlockControl.freezers.Count != 0)
		{
			if (!isGameStarted)
			{
				isGameStarted = true;

				CreateFrozenStar(RNBlockControl.freezers);
			}
			else
			{
				if (prevFrozenStarCount <= frozenstar.Count)
				{
					if (RNBlockControl.frozenstars.Count == 0)
					{
						CreateFrozenStar(RNBlockControl.freezers);
					}
					else
					{
						if (UnityEngine.Random.Range(0, 2) == 0)
							CreateFrozenStar(RNBlockControl.freezers);
						else
							CreateFrozenStar(RNBlockControl.frozenstars);
					}

				}
				else
				{
					prevFrozenStarCount = RNBlockControl.frozenstars.Count;
				}
			}
		}
		else
		{
			if (frozenstar.Count != 0)
			{
				if (prevFrozenStarCount <= frozenstar.Count)
				{
					CreateFrozenStar(RNBlockControl.frozenstars);
				}
				else
				{
					prevFrozenStarCount = RNBlockControl.frozenstars.Count;
				}
			}
		}
	}

	/// <summary>
	/// Candidates are plain blocks beside the sources with no layer or a bubble layer; one random
	/// candidate becomes a frozen star and the baseline grows by one so the new star is not
	/// mistaken for survivors.
	/// </summary>
	public void CreateFrozenStar(List<RNBlockControl> freezers_Or_frozenstarts)
	{
		List<RNBlockControl> frozenPossibleList = new List<RNBlockControl>();
		CrushBlockSet<RNBlockControl> crushSet;
		for (int i = 0, cnt = freezers_Or_frozenstarts.Count; i < cnt; i++)
		{
			crushSet = GetUpDownLeftAndRight(freezers_Or_frozenstarts[i]);
			for (int j = 0, count = crushSet.Count; j < count; j++)
			{
				if (crushSet[j] == freezers_Or_frozenstarts[i])
					continue;
				if (
					 (crushSet[j].BlockType == RNBlockControl.BLOCK_TYPE.BLOCK &&
					!frozenPossibleList.Contains(crushSet[j]))
					)
				{
					RNLayeredBlockControl layeredBlock = 
						RNLayeredBlockControl.Get(crushSet[j].X, crushSet[j].Y);
					if (layeredBlock != null)
					{
						if(layeredBlock.BlockType == RNLayeredBlockControl.BLOCK_TYPE.BUBBLE)
						{
							frozenPossibleList.Add(crushSet[j]);
						}
					}
					else
					{
						frozenPossibleList.Add(crushSet[j]);
					}
				}
			}
		}

		if (frozenPossibleList.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, frozenPossibleList.Count);

			frozenPossibleList[index].ChangeBlockToFrozenStar();
			prevFrozenStarCount++;
		}
	}

	/// <summary>
	/// Decides whether a move exists: an uncaged item counts, as does any group of at least
	/// MinCrushBlockCount. With none, every plain block is recolored and true is returned, which
	/// Update turns into SHUFFLE.
	/// </summary>
	public bool CheckMatchAbleAndShuffle()
	{
		List<RNBlockControl> _blocks = GetRemainBlocks();
		List<RNLayeredBlockControl> _layeredBlocks = GetRemainLayeredBlocks();
		bool shuffle = true;
		for (int i = 0, count = _blocks.Count; i < count; i++)
		{
			if (_blocks[i].BlockType == RNBlockControl.BLOCK_TYPE.ITEM)
			{
				shuffle = false;
				for (int j = 0, count2 = _layeredBlocks.Count; j < count2; j++)
				{
					if (_layeredBlocks[j].X == _blocks[i].X && _layeredBlocks[j].Y == _blocks[i].Y)
					{
						if (_layeredBlocks[j].BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE)
						{
							shuffle = true;
						}
						else
						{
							shuffle = false;
							break;
						}
					}
				}
				if (!shuffle)
					break;
			}
			object[] arrList = GetMatchedBlocks(_blocks[i]);
			CrushBlockSet<RNBlockControl> crushSet = (CrushBlockSet<RNBlockControl>)arrList[0];
			if (crushSet.Count >= MinCrushBlockCount)
			{
				shuffle = false;
				break;
			}
		}

		if (shuffle)
		{
			List<RNBlockControl> normals = _blocks.Where(b => b.BlockType == RNBlockControl.BLOCK_TYPE.BLOCK).ToList();
			ChangeRemainBlockColor(normals);
		}
		return shuffle;
	}
	#endregion util_func

	void InvokeSetBlockState()
	{
		isAnimationShiningCube = false;
		SetBlockState();
	}

	/// <summary>
	/// Intro animation: every block and layer is lifted above the board at a random extra height,
	/// then a HOTween sequence hands each piece its lifted position through the callback parameters
	/// for MoveFrom, row by row from y 0 with 0.1s between rows and 0.5s at the end. When it
	/// completes the scene gets OnCompleteMarchingBlock.
	/// </summary>
	public void MarchingBlocks()
	{
		marchingBlks = new Sequence(new SequenceParms()
			.OnComplete(() =>
			{
				Scene.CurrentScene().SendMessage("OnCompleteMarchingBlock");
			}));
		for (int i = 0; i < RNAccessOption.CELL_Y; ++i)
		{
			for (int j = 0; j < RNAccessOption.CELL_X; ++j)
			{
				RNBlockControl bc = RNBlockControl.Get(j, i);
				RNLayeredBlockControl lbc = RNLayeredBlockControl.Get(j, i);
				if (bc != null)
				{
					Vector3 toPos = RNBlockControl.GetPos(j, RNAccessOption.CELL_Y * 1.7f);
					toPos.y += UnityEngine.Random.value * RNAccessOption.CELL_SCALE * 2.3f;
					bc.transform.localPosition = toPos;

					marchingBlks.AppendCallback((parm) =>
					{
						RNBlockControl bcBack = (RNBlockControl)((object[])parm.parms)[0];
						Vector3 toPosBack = (Vector3)((object[])parm.parms)[1];
						bcBack.MoveFrom(toPosBack, 0.6f, true);
					}, bc, toPos);
				}
				if (lbc != null)
				{
					Vector3 toPos = RNLayeredBlockControl.GetPos(j, RNAccessOption.CELL_Y * 1.7f);
					toPos.y += UnityEngine.Random.value * RNAccessOption.CELL_SCALE * 2.3f;
					lbc.transform.localPosition = toPos;

					marchingBlks.AppendCallback((parm) =>
					{
						RNLayeredBlockControl lbcBack = (RNLayeredBlockControl)((object[])parm.parms)[0];
						Vector3 toPosBack = (Vector3)((object[])parm.parms)[1];
						lbcBack.MoveFrom(toPosBack, 0.6f, true);
					}, lbc, toPos);
				}
			}
			marchingBlks.AppendInterval(0.1f);
		}
		marchingBlks.AppendInterval(0.5f);
		marchingBlks.Play();
	}

	/// <summary>
	/// Stops the intro sequence and returns all shine and snow-flower effects to the pool.
	/// </summary>
	public void StopAllBlockAction()
	{
		if (marchingBlks != null)
			HOTween.Kill(marchingBlks);
		List<GameObject> shines = BMPool.GetUsingItems<BlockShine>();
		foreach (var item in shines)
		{
			BMPool.Abandon(item);
		}
		List<GameObject> snowFlowers = BMPool.GetUsingItems<SnowFlower>();
		foreach (var item in snowFlowers)
		{
			BMPool.Abandon(item);
		}
	}

	/// <summary>
	/// Lowers the alive count under the number itself, or else under its multi-color converted
	/// number; untracked numbers are ignored.
	/// </summary>
	public void ReduceAliveCount(int blockNum)
	{
		if (aliveCount.ContainsKey(blockNum))
		{
			aliveCount[blockNum]--;
		}
		else
		{
			var target = RNBlockControl.ConvertBlockTypeForMultiColor(blockNum);
			if (aliveCount.ContainsKey(target))
			{
				aliveCount[target]--;
			}
		}
	}

	/// <summary>
	/// On regeneration levels, fills empty cells with new colored blocks, turns some of them into
	/// blockers whose interval has come and whose spawn count remains, and animates them with a
	/// short delay. Makers run in every case. Returns true only when blocks were created.
	/// </summary>
	public bool ReGenerate()
	{
		bool isReGenerated = false;

		if (levelData.isRegeneration)
		{
			List<RNBlockControl> deActivatedBlocks = GetDeActivatedBlock();
			int deActivatedBlockCount = deActivatedBlocks.Count;

			if (deActivatedBlockCount == 0)
				return isReGenerated;


			//다시 생성되는 블록 설정해주는곳 
			if (levelData.blockerSpawnDataArray != null)
			{
				foreach (var spawnData in levelData.blockerSpawnDataArray)
				{
					int blockNum = spawnData.BlockNum;
					Debugger.Assert(touchCountForInterval.ContainsKey(blockNum), "RNBoardControl::ReGenerate - spawnData conflict");

					if (remainSpawnCount[blockNum] <= 0)
						continue;
					if (touchCountForInterval[blockNum] >= spawnData.spawnInterval)
					{
						SpawnBlocker(blockNum, spawnData, deActivatedBlocks);
					}
				}
			}
			float delay = (isAnimateItemFast) ? 0.15f : 0.3f;

			for (int i = 0; i < deActivatedBlockCount; ++i)
			{
				isReGenerated = true;
				deActivatedBlocks[i].AnimationRegeneration(delay);
			}
		}

		OnMakers();

		return isReGenerated;
	}

	/// <summary>
	/// Works out how many of one blocker to spawn. Below minAlive it spawns spawnCount when that
	/// fits under maxAlive, else up to minAlive; otherwise it fills toward maxAlive, at most
	/// spawnCount, or nothing when at maxAlive. Example: min 2, max 5, count 3: alive 1 gives 3,
	/// alive 4 gives 1, alive 5 gives none. The count is then limited by eligible new blocks and
	/// remaining spawns.
	/// </summary>
	void SpawnBlocker(int blockNum, Data.BlockerSpawnData spawnData, List<RNBlockControl> deActivatedBlocks)
	{
		int baseBlockNum;
		List<RNBlockControl> targetList;
		int cnt;

		// A multi-color blocker spawns from its base number, with a random color added to each new
		// block.
		if (spawnData.allowMultiColor)
			baseBlockNum = RNBlockControl.ConvertMultiColorTypeToBlockNum(blockNum, true);
		else if (blockNum == 34 || blockNum == 78)
		{
			baseBlockNum = blockNum;
			blockNum = 33; //coin 폭탄 블록번호 -> 33
		}
		else
			baseBlockNum = blockNum;

		if (spawnData.minAlive > aliveCount[blockNum])
		{

			if (spawnData.maxAlive - aliveCount[blockNum] >= spawnData.spawnCount)
			{
				cnt = spawnData.spawnCount;
			}
			else
			{
				cnt = spawnData.minAlive - aliveCount[blockNum];
			}
		}
		else
		{
			if (spawnData.maxAlive > aliveCount[blockNum])
			{
				cnt = Mathf.Min(spawnData.maxAlive - aliveCount[blockNum], spawnData.spawnCount);
			}
			else
			{
				return;
			}
		}

		// Eligible cells are new plain blocks in allowed columns, limited to the y = CELL_Y-1 row
		// unless isUseAllRow.
		if (spawnData.isUseAllRow)
		{
			targetList = deActivatedBlocks.Where(b => spawnData.isSpawnColumn[b.X ] &&
				b.BlockType == RNBlockControl.BLOCK_TYPE.BLOCK).ToList();
		}
		else
		{
			targetList = deActivatedBlocks.Where(b => b.Y == RNAccessOption.CELL_Y - 1 &&
				spawnData.isSpawnColumn[b.X ] && b.BlockType == RNBlockControl.BLOCK_TYPE.BLOCK).ToList();
		}

		int size = targetList.Count;

		cnt = Mathf.Min(cnt, size);
		if (baseBlockNum == 34 || baseBlockNum == 78)
		{
			if (cnt > remainSpawnCount[baseBlockNum])
			{
				cnt = remainSpawnCount[baseBlockNum];
				remainSpawnCount[baseBlockNum] = 0;
			}
			else
			{
				remainSpawnCount[baseBlockNum] -= cnt;
			}
			// The interval counter restarts only when something actually spawns.
			if (cnt > 0)
				touchCountForInterval[baseBlockNum] = 0;
		}
		else
		{
			if (cnt > remainSpawnCount[blockNum])
			{
				cnt = remainSpawnCount[blockNum];
				remainSpawnCount[blockNum] = 0;
			}
			else
			{
				remainSpawnCount[blockNum] -= cnt;
			}
			if (cnt > 0)
				touchCountForInterval[blockNum] = 0;
		}
		
		aliveCount[blockNum] += cnt;
		
		int newBlockNum = baseBlockNum;
		if (size > 0)
			BMTool.ExecuteForEachRandomIndex(0, size - 1,
				(i) =>
				{
					if (spawnData.allowMultiColor)
					{
						newBlockNum = baseBlockNum + GetRandomColorIndex(-1);
					}
					// Each chosen block is re-initialized as the blocker with a random life from
					// minLife to maxLife inclusive.
					targetList[i].Init(targetList[i].X, targetList[i].Y, (byte)newBlockNum,
						UnityEngine.Random.Range(spawnData.minLife, spawnData.maxLife + 1));
					--cnt;
					if (cnt == 0)
						return false;
					return true;
				});
	}

	/// <summary>
	/// Creates a random-colored block in each empty cell, scanning each column from y = CELL_Y-1
	/// down to 0 and stopping at a cage or fixed block; cells with an EMPTY layer are skipped. On
	/// teleport stages a cell is filled only when WillBeRegenerated says so, unless the board has
	/// no blocks at all. The new blocks are returned sorted by Y ascending.
	/// </summary>
	public List<RNBlockControl> GetDeActivatedBlock()
	{
		List<RNBlockControl> genBlocks = new List<RNBlockControl>();
		
		int key = 0;
		
		bool searchingStage = false;
		
		if(isTelePortStage && GetRemainBlocks().Count == 0)
			searchingStage = true;
		
		for (int i = 0; i < RNAccessOption.CELL_X; i++)
		{
			for (int j = RNAccessOption.CELL_Y - 1; j >= 0; j--) //bottom row is 0
			{
				key = RNAccessOption.CELL_Y * i + j;
				RNBlockControl bc = RNBlockControl.Get(i, j);
				RNLayeredBlockControl layeredBc = RNLayeredBlockControl.Get(i, j );
				
				if (layeredBc != null && layeredBc.BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE)
				{
					break;
				}
				else if (layeredBc != null && layeredBc.BlockType == RNLayeredBlockControl.BLOCK_TYPE.EMPTY)
				{
					continue;
				}
				else if (bc != null && bc.IsFixed)
				{
					break;
				}
				else if (bc == null)
				{
					if (isTelePortStage)
					{
						if (!searchingStage)
						{
							//WillBeRegenerated에서 true나올때는 inteleport가 있는경우이다. 
							//그럴때는 out teleport까지 bc의 xy값을 로직상 바꿔주었다가(단 실제 오브젝트는 변하지않음)
							//탐색해서 false가 나오면 boardblockers에 넣어주는 형식이다. 
							if (WillBeRegenerated(i, j))
							{
								GameObject go = BMPool.GetItem("RNBlock", transform);
								go.name = "RNBLOCK_" + key;
								bc = go.GetComponent<RNBlockControl>();
								
								byte color = (byte)GetRandomColorIndex(-1);
								
								bc.Init(i, j, color, 0);
								
								genBlocks.Add(bc);
							}
						}
						else//sercingStage일떄는 블록의 상태값 도달시간 빠르게 insert해줌
						{

							GameObject go = BMPool.GetItem("RNBlock", transform);
							go.name = "RNBLOCK_" + key;
							bc = go.GetComponent<RNBlockControl>();
							
							byte color = (byte)GetRandomColorIndex(-1);
							
							bc.Init(i, j, color, 0);
							
							genBlocks.Add(bc);
						}
					}
					else
					{
						
						GameObject go = BMPool.GetItem("RNBlock", transform);
						go.name = "RNBLOCK_" + key;
						bc = go.GetComponent<RNBlockControl>();
						
						byte color = (byte)GetRandomColorIndex(-1);
						
						bc.Init(i, j, color, 0);
						
						genBlocks.Add(bc);
					}
				}
			}
		}
		return genBlocks.OrderBy(bc => bc.Y).ToList();
	}

	
	/// <summary>
	/// Follows cell (_x, _y) toward higher y, jumping from an in-teleporter to the teleporter whose
	/// out number matches, to decide whether an empty cell should get a new block. It returns true
	/// when it reaches y 8 or a cell before an EMPTY layer with no in-teleporter, or when the next
	/// cell holds a block that is not fixed; a cage, EMPTY layer or fixed block ends the search
	/// with false.
	/// </summary>
	bool WillBeRegenerated(int _x, int _y)
	{
		bool tempGenerate = false;
		while(true)
		{
			// 해당 컬럼의 최하단이거나 해당 좌표 바로 밑이 EMPTY面 경우
			RNLayeredBlockControl tempLayeredBlock = new RNLayeredBlockControl();
			
			if(_y < 8)
				tempLayeredBlock = RNLayeredBlockControl.Get(_x, _y + 1);
			
			if(_y == 8 || (_y < 8 && tempLayeredBlock != null && tempLayeredBlock.BlockType == RNLayeredBlockControl.BLOCK_TYPE.EMPTY))
			{ 
				// 바로 밑이 EMPTY일 경우 inTelePorter가 있는 지 체크하여 해당 Teleport가 있다면 outTelePorter 지점 및 outTelePorter 바로 밑 체크
				if(inTelePortMap[_x, _y] != 0)
				{
					TeleportManager partnerTp = GetPartnerTeleport(false, inTelePortMap[_x, _y]);
					
					_x = partnerTp.x;
					_y = partnerTp.y;
					
					if(RNLayeredBlockControl.Get(_x, _y) != null)
					{
						if(RNLayeredBlockControl.Get(_x, _y).BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE
						   || RNLayeredBlockControl.Get(_x, _y).BlockType == RNLayeredBlockControl.BLOCK_TYPE.EMPTY)
						{
							break;
						}
						else if(RNBlockControl.Get(_x, _y) == null)
						{
							_y++;
						}
					}
					else
					{
						if(RNBlockControl.Get(_x, _y) == null)
						{
							break;
						}
						else if(RNBlockControl.Get(_x, _y).IsFixed)
						{
							break;
						}
						
						break;
					}
				}
				else
				{
					// 바로 밑이 EMPTY이고, inTelePorter가 없을 경우 Regenerate 되어야 함.
					tempGenerate = true;
					break;
				}
			}
			else
			{
				// 해당 컬럼의 최하단이 아니거나 해당 좌표 바로 밑이 EMPTY面 아닌 경우(FrozenStar, MaterialBox 등...)
				RNBlockControl tempBlock = RNBlockControl.Get(_x, _y + 1);
				RNLayeredBlockControl tempLb = RNLayeredBlockControl.Get(_x, _y + 1);
				
				if(tempBlock == null)
				{
					if(tempLb != null)
					{
						if(tempLb.BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE)
						{
							tempGenerate = false;
							break;
						}
						else if(tempLb.BlockType == RNLayeredBlockControl.BLOCK_TYPE.EMPTY)
						{
							tempGenerate = false;
							break;
						}
						else
						{
							_y++;
						}
					}
					else if(inTelePortMap[_x, _y + 1] != 0)
					{
						TeleportManager partnerTp = GetPartnerTeleport(false, inTelePortMap[_x, _y + 1]);
						
						_x = partnerTp.x;
						_y = partnerTp.y;
						
						if(RNLayeredBlockControl.Get(_x, _y) != null)
						{
							if(RNLayeredBlockControl.Get(_x, _y).BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE
							   || RNLayeredBlockControl.Get(_x, _y).BlockType == RNLayeredBlockControl.BLOCK_TYPE.EMPTY)
							{
								break;
							}
							else if(RNBlockControl.Get(_x, _y) == null && _y < 8)
							{
								_y++;
							}
						}
						else
						{
							if(RNBlockControl.Get(_x, _y) == null)
							{
								break;
							}
							else if(RNBlockControl.Get(_x, _y).IsFixed)
							{
								break;
							}
							
							break;
						}
					}
					else
					{
						break;
					}
				}
				else
				{
					if(tempBlock.IsFixed)
					{
						break;
					}
					
					tempGenerate = true;
					break;
				}
			}
		}
		
		return tempGenerate;
	}
	
	/// <summary>
	/// Logically crashes every block and layer and clears all teleporters.
	/// </summary>
	public void ResetBoard()
	{
		List<RNBlockControl> _blocks = this.GetRemainBlocks();
		for (int i = 0; i < _blocks.Count; i ++)
		{
			_blocks[i].LogicalCrashBlock();
		}
		List<RNLayeredBlockControl> _layeredBlocks = this.GetRemainLayeredBlocks();
		for (int i = 0; i < _layeredBlocks.Count; i++)
		{
			_layeredBlocks[i].LogicalCrushBlock();
		}
		ResetTeleportList();
	}

	/// <summary>
	/// Leaving pause always returns to IDLE, which calls BecomeStable when every block is stable.
	/// </summary>
	public void SetPause(bool isPause)
	{
		if (isPause)
		{
			State = STATE.PAUSE;
		}
		else
		{
			State = STATE.IDLE;
		}
	}

	/// <summary>
	/// Stores the starting layout on the level record as comma-separated text and saves it; maps
	/// that are null are not stored. Example: bytes 1, 0, 3 become "1,0,3".
	/// </summary>
	public void SaveInitBakedBlocks(byte[] blocks, byte[] layeredBlocks, byte[] lifes)
	{
		string blocksCopy = Block2String(blocks);

		if (layeredBlocks != null)
		{
			levelData.record.stageBakedLayeredBlocks = Block2String(layeredBlocks);
		}
		if (lifes != null)
		{
			levelData.record.stageBakedBlockerLifes = Block2String(lifes);
		}
		levelData.record.stageBakedBlocks = blocksCopy;


		levelData.SaveContext();
	}

	public string Block2String(byte[] blocks)
	{
		string str = string.Empty;
		for (int i = 0, cnt = blocks.Length; i < cnt; i++)
		{
			if (i == 0)
			{
				str += blocks[i];
			}
			else
			{
				str += "," + blocks[i];
			}
		}

		return str;
	}

	/// <summary>
	/// Marks each group with the item it would make if crushed, by size: 9 or more UFO, 7 or 8
	/// BIGBANG, 5 or 6 SHOOTINGSTAR_COL, otherwise none. Items are skipped and each block is
	/// handled once.
	/// </summary>
	public void SetBlockState()
	{
		if (isAnimationShiningCube)
			return;
		List<RNBlockControl> _blocks = this.GetRemainBlocks();
		List<RNBlockControl> deletableBlocks = new List<RNBlockControl>();
		bool isItem;
		RNBlockControl.BLOCK_ITEM blockItem = RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL;

		for (int i = 0, cnt = _blocks.Count; i < cnt; i++)
		{
			if (_blocks[i].BlockType == RNBlockControl.BLOCK_TYPE.ITEM)
				continue;

			if (deletableBlocks.Contains(_blocks[i]))
				continue;


			object[] arrList = GetMatchedBlocks(_blocks[i]);
			CrushBlockSet<RNBlockControl> crushSet = (CrushBlockSet<RNBlockControl>)arrList[0];

			for (int j = 0, count2 = crushSet.Count; j < count2; j++)
			{
				if (deletableBlocks.Contains(crushSet[j]))
					continue;
				deletableBlocks.Add(crushSet[j]);
			}

			isItem = true;
			if (crushSet.Count >= 9)
			{
				blockItem = RNBlockControl.BLOCK_ITEM.UFO;
			}
			else if (crushSet.Count >= 7)
			{
				blockItem = RNBlockControl.BLOCK_ITEM.BIGBANG;
			}
			else if (crushSet.Count >= 5)
			{
				blockItem = RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL;
			}
			else
			{
				isItem = false;
			}



			for (int j = 0, count2 = crushSet.Count; j < count2; j++)
			{
				crushSet[j].SetStateSprite(isItem, blockItem);
			}
		}

	}

	/// <summary>
	/// Starts the clear bonus under a scene lock; the lock is released when the bonus chain
	/// reports.
	/// </summary>
	public void AnimationClearBonus()
	{
		Scene.Lock();
		TaskManager.StartCoroutine(CoAnimationClearBonusSetup());
	}

	/// <summary>
	/// Spends the remaining moves: each one turns a random plain block or shining cube into item 21
	/// or 22 and adds 300 points, or just adds the points when none are left. Example: 3 moves left
	/// adds 900 points. Then every item on the board is fired in turn.
	/// </summary>
	IEnumerator CoAnimationClearBonusSetup()
	{
		List<RNBlockControl> remainBlocks = GetRemainBlocks();
		List<RNBlockControl> remainNormalBlocks = remainBlocks.Where(b =>
			{
				return b.BlockType == RNBlockControl.BLOCK_TYPE.BLOCK
				|| b.BlockBlocker == RNBlockControl.BLOCK_BLOCKER.SHININGCUBE;
			}).ToList();

		List<RNBlockControl> madeItems = remainBlocks.Where(b => b.BlockType == RNBlockControl.BLOCK_TYPE.ITEM).ToList();
		
		int remainCount = this.TouchCnt;
		int idx = 0;
		RNBlockControl bc = null;

		//여기에서 item을 만들어준다.
		//총 remainCount만큼 넣는다. 
		while (remainCount > 0)
		{
			if (remainNormalBlocks.Count <= 0)
			{
				BMSoundHelper.Play("create_5_8match", false, 1f);
				remainCount--;
				stageScore += SCORE_FINAL_BONUS_VALUE;
				clearMission.UpdateScore(stageScore);
				clearMission.SetMoveCount(remainCount);
				yield return new WaitForSeconds(0.2f);
				continue;
			}
			idx = UnityEngine.Random.Range(0, remainNormalBlocks.Count);
			bc = remainNormalBlocks[idx];
			remainNormalBlocks.Remove(bc);
			int tempX = bc.X; int tempY = bc.Y;

			bc.Reset();

			BMSoundHelper.Play("create_5_8match", false, 1f);
			bc.Init(tempX, tempY, (byte)UnityEngine.Random.Range(21, 23), 0);
			bc.PlayChangeEffect();

			madeItems.Add(bc);
			
			remainCount--;
			stageScore += SCORE_FINAL_BONUS_VALUE;
			onComputeScore(SCORE_FINAL_BONUS_VALUE, bc);
			clearMission.UpdateScore(stageScore);
			clearMission.SetMoveCount(remainCount);

			yield return new WaitForSeconds(0.2f);
		}

		List<RNBlockControl> items = new List<RNBlockControl>();
		StartCoroutine(CoAnimationClearBonusAction(madeItems, items));
	}

	/// <summary>
	/// Fires the first item in madeItems on the normal chain with clear-bonus handling; that chain
	/// comes back here after settling. When no item is left it adjusts the stars, reports stage,
	/// score and stars, and unlocks the scene.
	/// </summary>
	IEnumerator CoAnimationClearBonusAction(List<RNBlockControl> madeItems, List<RNBlockControl> items)
	{
		int animateBlockCountAtOnce = 1;
		waitTime = 0;
		accumulationAnimationTime = 0;
		isAnimateItem = true;
		List<RNBlockControl> visited = new List<RNBlockControl>();
		blockCount = 0;

		if (madeItems.Count > 0)
		{
			RNBlockControl item = madeItems[0];
			StartCoroutine(CoActionTouchedBlockItem(madeItems, item, items, visited, animateBlockCountAtOnce, item.BlockItem, true, true, madeItems));
		}
		else
		{
			clearMission.AdjustStarCount();

			int stageNum = levelData.stage;
			int score = clearMission.Score;
			int starCount = clearMission.GetStarCount();
			if (onCompleteClearBonus != null)
				onCompleteClearBonus(stageNum, score, starCount);
			Scene.Unlock();
		}
		yield return null;
	}

	/// <summary>
	/// Resumes a lost stage: a move-count loss grants 5 moves, a move-bomb loss revives the bombs;
	/// both reopen the stage and return to IDLE.
	/// </summary>
	public void ContinueFromFail(FAIL_TYPE type)
	{
		Debugger.Assert(type != FAIL_TYPE.NONE, "not fail...");

		if (type == FAIL_TYPE.MOVE_COUNT)
		{
			AddTouchCnt(5);
			endStage = false;
			State = STATE.IDLE;
		}
		else if (type == FAIL_TYPE.MOVEBOMB)
		{
			RNBlockControl.ReviveMoveBomb();
			endStage = false;
			State = STATE.IDLE;
		}
	}

	/// <summary>
	/// Locks the scene only when at least one booster is chosen; CoSetBooster unlocks it.
	/// </summary>
	public void SetBooster(bool useShootingStarBooster, bool useBigBangBooster, bool useUfoBooster)
	{
		if (useShootingStarBooster || useBigBangBooster || useUfoBooster)
		{

			Scene.Lock();
			StartCoroutine(CoSetBooster(useShootingStarBooster, useBigBangBooster, useUfoBooster));
		}
	}

	/// <summary>
	/// After 1s, places each chosen booster on a random block. Plain blocks are preferred; with
	/// none, blockers are used; with fewer than 3, both. Shooting star becomes 21 or 22, bigbang
	/// 23, UFO 23 plus a bag color. Each use takes one from the wallet and is logged, then the
	/// wallet is saved, hints redrawn and the board set IDLE.
	/// </summary>
	IEnumerator CoSetBooster(bool useShootingStarBooster, bool useBigBangBooster, bool useUfoBooster)
	{
		yield return new WaitForSeconds(1f);

		List<RNBlockControl> blockList = GetRemainBlocks();
		List<RNBlockControl> targetList = blockList.Where(b => b.BlockType == RNBlockControl.BLOCK_TYPE.BLOCK).ToList();
		if (targetList.Count == 0)
			targetList = blockList.Where(b => b.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER).ToList();
		else if (targetList.Count < 3)
			targetList = blockList.Where(b => b.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER || b.BlockType == RNBlockControl.BLOCK_TYPE.BLOCK).ToList();
		int targetCount = targetList.Count;
		if (useShootingStarBooster)
		{
			RNBlockControl bc = targetList[UnityEngine.Random.Range(0, targetCount)];
			int tempX = bc.X; int tempY = bc.Y;
			bc.Reset();
			bc.Init(tempX, tempY, (byte)UnityEngine.Random.Range(21, 23), 0);
			bc.PlayChangeEffect();
			targetList.Remove(bc);
			targetCount--;
			PriveLio.Wallet.Gain("boostershootingstar", -1);
			DWATTHelper.logEvent("UseItem", "boostershootingstar", stageNum);
			yield return new WaitForSeconds(0.2f);
		}
		if (useBigBangBooster)
		{
			RNBlockControl bc = targetList[UnityEngine.Random.Range(0, targetCount)];
			int tempX = bc.X; int tempY = bc.Y;
			bc.Reset();
			bc.Init(tempX, tempY, 23, 0);
			bc.PlayChangeEffect();
			targetList.Remove(bc);
			targetCount--;
			PriveLio.Wallet.Gain("boosterbigbang", -1);
			DWATTHelper.logEvent("UseItem", "boosterbigbang", stageNum);
			yield return new WaitForSeconds(0.2f);
		}
		if (useUfoBooster)
		{
			RNBlockControl bc = targetList[UnityEngine.Random.Range(0, targetCount)];
			
			
			int tempX = bc.X; int tempY = bc.Y;
			bc.Reset();
			bc.Init(tempX, tempY, (byte)(23 + this.GetRandomColorIndex(-1)), 0);
			bc.PlayChangeEffect();

			targetList.Remove(bc);
			targetCount--;
			PriveLio.Wallet.Gain("boosterufo", -1);
			DWATTHelper.logEvent("UseItem", "boosterufo", stageNum);
			yield return new WaitForSeconds(0.2f);
		}
		PriveLio.Wallet.Save();

		SetBlockState();
		State = STATE.IDLE;
		Scene.Unlock();
	}

	/// <summary>
	/// Runs the destroy effect on every block of the numbered cake.
	/// </summary>
	public void BreakWholeCake(int cakeNumber)
	{
		RNBlockControl[] thisCake = cakeList[cakeNumber];
		for (int i = 0; i < thisCake.Length; i++)
		{
			thisCake[i].DestroyAfterUpDownEffect(false);
		}
	}

	/// <summary>
	/// Each maker counts down; those that report ready are pushed on a stack, the target queue is
	/// refilled once, and each ready maker then makes its product, in reverse order of the makers
	/// list.
	/// </summary>
	public void OnMakers()
	{
		if (!letsMakeIceCream)
			return;
		if (RNBlockControl.makers.Count > 0)
		{
			RNBlockControl.icereamOrBubbleFishStack.Clear();
			for (int i = 0; i < RNBlockControl.makers.Count; i++)
			{
				if (RNBlockControl.makers[i].CountdownIcePopMakerAndBubbleFish())
				{
					RNBlockControl.icereamOrBubbleFishStack.Push(RNBlockControl.makers[i]);
				}
			}
			if (RNBlockControl.icereamOrBubbleFishStack.Count != 0)
			{
				SetNormalBlockQueueMakers();
				while (RNBlockControl.icereamOrBubbleFishStack.Count != 0)
				{
					RNBlockControl.icereamOrBubbleFishStack.Pop().MakeBubbleOrIceCream();
				}
			}
		}
	}

	/// <summary>
	/// Refills the queue in random order with blocks that have no layer on their cell: plain
	/// blocks, penguins, combinations, and blockers other than the excluded kinds listed.
	/// </summary>
	void SetNormalBlockQueueMakers()
	{
		normalBlockQueue4Makers.Clear();
		List<RNBlockControl> _blocks = this.GetRemainBlocks(true);
		RNBlockControl bc = new RNBlockControl();

		for (int i = 0; i < _blocks.Count; i++)
		{
			bc = _blocks[i];
			if (bc != null)
			{
				if (bc.BlockType == RNBlockControl.BLOCK_TYPE.BLOCK)
				{
					if (RNLayeredBlockControl.blocks[bc.X , bc.Y ] == null)
					{
						normalBlockQueue4Makers.Enqueue(bc);
					}
				}
				else if (bc.BlockType == RNBlockControl.BLOCK_TYPE.PENGUIN || bc.BlockType == RNBlockControl.BLOCK_TYPE.COMBINATION)
				{
					if (RNLayeredBlockControl.blocks[bc.X , bc.Y ] == null)
					{
						normalBlockQueue4Makers.Enqueue(bc);
					}
				}
				else if (bc.BlockType == RNBlockControl.BLOCK_TYPE.BLOCKER &&
					 bc.BlockBlocker!=RNBlockControl.BLOCK_BLOCKER.CANDYJAR &&
					bc.BlockBlocker!=RNBlockControl.BLOCK_BLOCKER.CAKE &&
					bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.FREEZER &&
					bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.POPCORN && 
					bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.ICEPOP_MAKER && 
					bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.BUBBLEFISH && 
					 bc.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.COLOR_CAKE)
				{
					if (RNLayeredBlockControl.blocks[bc.X , bc.Y ] == null)
					{
						normalBlockQueue4Makers.Enqueue(bc);
					}
				}
			}
		}
	}

	/// <summary>
	/// One cell on a teleport path.
	/// </summary>
	class TeleportPath
	{
		public int x = -1;
		public int y = -1;
		public TeleportPath(int _x, int _y)
		{
			x = _x;
			y = _y;
		}
	}

	/// <summary>
	/// Builds one path per terminal in-teleporter. It first walks toward lower y until the column
	/// floor, an EMPTY layer or a fixed block other than a frozen star, and starts the path at the
	/// last free cell. From there it walks toward higher y, adding cells and jumping to the
	/// out-teleporter that matches each in-teleporter, until y 8 or the next cell is blocked.
	/// </summary>
	void SetTeleportLine()
	{
		List<TeleportManager> lastInTeleportList = GetLastInTeleport();
		
		for (int i = 0; i < lastInTeleportList.Count; i++)
		{
			List<TeleportPath> teleportPath = new List<TeleportPath>();
			TeleportManager nextStepIn = lastInTeleportList[i];
			int propertyY = 0;
			
			// y좌표가 제일 밑인 teleport 리스트부터 작업, TeleportManager X, Y만 추가
			while(true)
			{
				if(nextStepIn.y - propertyY == bottomRowNumForPenguin[nextStepIn.x])
				{
					teleportPath.Add(new TeleportPath(nextStepIn.x, nextStepIn.y - propertyY));
					break;
				}
				
				propertyY++;
				RNLayeredBlockControl tempLayer = RNLayeredBlockControl.blocks[nextStepIn.x, nextStepIn.y - propertyY];
				
				if(tempLayer != null && tempLayer.BlockType == RNLayeredBlockControl.BLOCK_TYPE.EMPTY)
				{
					teleportPath.Add(new TeleportPath(nextStepIn.x, nextStepIn.y - propertyY + 1));
					break;
				}
				
				RNBlockControl tempBlock = RNBlockControl.blocks[nextStepIn.x, nextStepIn.y - propertyY];
				
				if(tempBlock != null && tempBlock.IsFixed && tempBlock.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.FROZENSTAR)
				{
					teleportPath.Add(new TeleportPath(nextStepIn.x, nextStepIn.y - propertyY + 1));
					break;
				}
			}
			
			teleportPathList.Add(teleportPath);
		}
		
		//배치 시키기
		for (int i = 0; i < teleportPathList.Count; i ++)
		{
			TeleportPath next = new TeleportPath(teleportPathList [i][0].x, teleportPathList [i][0].y);
			
			while(true)
			{
				RNBlockControl tempBlock = new RNBlockControl();
				RNLayeredBlockControl tempLayer = new RNLayeredBlockControl();
				
				if(next.y < 8)
				{
					tempBlock = RNBlockControl.blocks[next.x, next.y + 1];
					tempLayer = RNLayeredBlockControl.blocks[next.x, next.y + 1];
				}
				else
				{
					tempBlock = RNBlockControl.blocks[next.x, next.y];
					tempLayer = RNLayeredBlockControl.blocks[next.x, next.y];
				}
				
				if(inTelePortMap[next.x , next.y ] == 0)
				{
					if(next.x != teleportPathList [i][0].x || next.y !=  teleportPathList [i][0].y)
					{
						teleportPathList [i].Add(new TeleportPath(next.x, next.y));
					}
					
					if(next.y + 1 == 9 || (tempLayer != null && tempLayer.BlockType == RNLayeredBlockControl.BLOCK_TYPE.EMPTY
						               || tempBlock != null && tempBlock.IsFixed && tempBlock.BlockBlocker != RNBlockControl.BLOCK_BLOCKER.FROZENSTAR))
					{
						break;
					}
					
					next.y++;
				}
				else
				{
					if(next.x != teleportPathList [i][0].x || next.y !=  teleportPathList [i][0].y)
					{
						teleportPathList [i].Add(new TeleportPath(next.x, next.y));
					}
					
					foreach(TeleportManager manager in teleportList)
					{
						if(manager.myOutTeleNumber == inTelePortMap[next.x, next.y])
						{
							next.x = manager.x;
							next.y = manager.y;
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// An in-teleporter ends a chain when, walking toward lower y, it meets a fixed block, an EMPTY
	/// layer or the column floor before a block standing on an out-teleporter cell; those
	/// teleporters are returned.
	/// </summary>
	List<TeleportManager> GetLastInTeleport()
	{
		List<TeleportManager> lastInTeleportList = new List<TeleportManager>();
		List<TeleportManager> inTeleportList = new List<TeleportManager>();
		
		for(int i = 0; i < RNAccessOption.CELL_X; i++)
		{
			for(int j = 0; j < RNAccessOption.CELL_Y; j++)
			{
				if(inTelePortMap[i, j] != 0)
				{
					inTeleportList.Add(teleportManagerList[i, j]);
				}
			}
		}
		
		for(int i = 0; i < inTeleportList.Count; i++)
		{
			TeleportManager teleport = inTeleportList[i];	// x, y
			int xx = teleport.x;
			int yy = teleport.y;
			
			if(yy == bottomRowNumForPenguin[xx])
			{
				lastInTeleportList.Add(teleport);
			}
			else
			{
				for(int y = 1; yy - y >= bottomRowNumForPenguin[xx]; y++)
				{
					RNBlockControl tempBlock = RNBlockControl.blocks[xx, yy - y];
					RNLayeredBlockControl tempLayer = RNLayeredBlockControl.blocks[xx, yy - y];
					
					if(tempBlock != null)	// 고정되어 있는 Block
					{
						if(tempBlock.IsFixed)
						{
							lastInTeleportList.Add(teleport);
							break;
						}
						else if(outTelePortMap[tempBlock.X, tempBlock.Y] != 0)
						{
							break;
						}
					}
					if(tempLayer != null && tempLayer.BlockType == RNLayeredBlockControl.BLOCK_TYPE.EMPTY)
					{
						lastInTeleportList.Add(teleport);
						break;
					}
					if(yy - y == bottomRowNumForPenguin[xx])
					{
						lastInTeleportList.Add(teleport);
						break;
					}
				}
			}
		}
		
		return lastInTeleportList;
	}


	/// <summary>
	/// Sends a level-quality event. A win reports moves used as a percent of the limit, scored 101
	/// minus that percent: limit 20 with 5 left is 75%, score 26.00. A loss reports the percent of
	/// goal count remaining, scored -(101 minus it): 10 of 40 left is 25%, score -76.00. Goals of
	/// type 0 are left out.
	/// </summary>
	void SendLevelQualityLog(bool isWin)
	{
		int stageNum = levelData.stage;
		string category = string.Format("Crush_{0}", stageNum);
		string success = string.Empty;
		string score = string.Empty;
		string rawData = string.Empty;
		float scoreData = 0;
		if (isWin)
		{
			success = "1";
			int moveCount = levelData.limitCondition.touchLimit - this.TouchCnt;
			scoreData = 101 - Mathf.Min((float)moveCount / levelData.limitCondition.touchLimit * 100, 100);
			rawData = string.Format("{0}", (float)moveCount / levelData.limitCondition.touchLimit * 100);
		}
		else
		{
			success = "0";
			int _totalGoalCount = 0;
			for (int i = 0; i < levelData.goal.Length; i++)
			{
				if (levelData.goal[i].type == 0)
					continue;
				_totalGoalCount += levelData.goal[i].targetValue;
			}

			int _totalRemainCount = clearMission.GetTotalRemainCount();
			scoreData = (101 - (float)_totalRemainCount / _totalGoalCount * 100) * -1;
			rawData = string.Format("{0}", (float)_totalRemainCount / _totalGoalCount * 100);
		}

		score = string.Format("{0:F2}", scoreData);
		DWATTHelper.logEvent("LevelQuality", category, success, score, rawData);
	}
}
