/*
 * Runs one game board for a block-popping puzzle: a MonoBehaviour that builds the grid from byte
 * arrays, turns taps into crushes, lets the remaining blocks fall and slide, and reports score,
 * moves and stage end. Update polls a small state machine each frame. In IDLE it reads the tap,
 * and the matching, item and tool handlers start coroutines that animate the crush and then set
 * State to POP. Update then repeats drop, sweep and regenerate passes until nothing moves, and
 * returns to IDLE. Entering IDLE on a stable board calls BecomeStable, which decides clear or
 * failure per play mode and raises the static events. Grids are laid out column by column (index =
 * x * CELL_Y + y), the starting layout is saved into the episode record as comma strings, and
 * shared fields (touchedSet, prevCrushSet, items, blockCount and the wait timers) link the
 * overlapping taps and coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Holoville.HOTween;
using PriveLio.Diagnostics;
using System.Collections.Generic;
using BMCommon;

/// <summary>
/// Holds one board. Block and layered-block objects are found by grid cell through BlockControl.Get
/// and LayeredBlockControl.Get, and are parented to this transform when taken from BMPool.
/// </summary>
public class BoardControl : MonoBehaviour
{
    /// <summary>
    /// Update freezes in NONE, ANIMATE and PAUSE and reads taps in IDLE. It treats POP, DROP, SWEEP
    /// and GEN alike as a request for another settle pass. Coroutines set POP when their animation
    /// ends to hand control back to that loop.
    /// </summary>
    public enum STATE
    {
        NONE,
        IDLE,
        POP,
        DROP,
        SWEEP,
        ANIMATE,
        GEN,
        PAUSE
    }

    /// <summary>
    /// Tool chosen with SetItemMode and read by ActionTouchedBlock. NONE is a normal match;
    /// ICE_HAMMER, MAGIC_STICK and PAINT have their own branches; SNOW_MAN is set by
    /// RefreshFrozenStar before a board-wide recolour. TOUCH_PLUS and TIME_PLUS have no branch
    /// there, so a tap in those modes falls through the switch.
    /// </summary>
    public enum ITEM_MODE
    {
        NONE,
        ICE_HAMMER,
        MAGIC_STICK,
        SNOW_MAN,
        TOUCH_PLUS,
        TIME_PLUS,
        PAINT
    }

    /// <summary>
    /// Comma-separated copy of the puzzle board last built by NewPuzzleGame or NewAdventureGame,
    /// produced by Block2String.
    /// </summary>
    public string strStage;
    /// <summary>
    /// 1-based stage number. The puzzle tables are indexed with StageNum - 1, so stage 1 reads
    /// entry 0.
    /// </summary>
    int stageNum = 1;
    /// <summary>
    /// Smallest group that pops on a normal tap, and that IsClearStage and RefreshFrozenStar count
    /// as a remaining move. InitGameForEpisode sets 3 for episode number 1 and 2 otherwise;
    /// InitGame sets 2.
    /// </summary>
    int minCrushBlockCount = 2;
    private const float BLOCK_DROP_SPEED     = 0.2f;
    /// <summary>
    /// Serves as the delay between spread waves in CoCrushBlockSpread, the pause before
    /// CoMergeBlock turns its target into a new block, and the pause after each penguin coin.
    /// </summary>
    private const float BLOCK_CRUSH_SPEED    = 0.083f;
    private const float BLOCK_MOVE_SPEED     = 0.2f;
    /// <summary>
    /// Scale time passed to ChangeColorWithAnimation in CoChangeBlockColor; the next constant is
    /// the pause between its bursts.
    /// </summary>
    private const float BLOCK_SCALE_SPEED    = 0.266f;
    private const float BLOCK_NEXT_SCALE_SPEED    = 0.116f;

    public Camera cam;
    public DashBoundBoard bound;
    /// <summary>
    /// HOTween sequence built by MarchingBlocks. OnDisable and StopAllBlockAction kill it so the
    /// intro stops moving blocks.
    /// </summary>
    private Sequence marchingBlks;
    
    /// <summary>
    /// When false, Update skips TouchBlock in IDLE, which also stops the random shine effects
    /// spawned there.
    /// </summary>
    public bool EnableInput = true;
    
    /// <summary>
    /// Per-stage score increments from EpisodeHelper.SetTargetScore; GetTargetScore sums them into
    /// the cumulative target.
    /// </summary>
    private int[] goalIncArray;
    /// <summary>
    /// Blocks visited by the current item chain. It is reset at each item or combination tap,
    /// raised in CoActionTouchedBlockItem, and scored once when the last chain ends.
    /// </summary>
    private int blockCount;

    /// <summary>
    /// Reset at stage start. After each normal crush it is updated with the running total score,
    /// the colour of the first crushed block and the group size.
    /// </summary>
    public ClearInfo clearInfo = new ClearInfo();
    /// <summary>
    /// Pairs the analytics start event sent by Byte2Board with the end event sent by QuitGame, so a
    /// stage reports its start once even when its board is rebuilt.
    /// </summary>
    private bool isStartDwatt = false;
    /// <summary>
    /// While true, SetBlockState returns without refreshing item hints. Item taps and
    /// RefreshShiningCube raise it; a new tap, the end of the last item chain and
    /// InvokeSetBlockState clear it.
    /// </summary>
    private bool isAnimationShiningCube = false;
    /// <summary>
    /// True from an item tap until the last chain coroutine finishes. Update keeps advancing
    /// waitTime while it is set, and CoWaitAnimationTime waits for it to drop before judging a
    /// blocker stage.
    /// </summary>
    public bool isAnimateItem;
    /// <summary>
    /// Real time elapsed since the item tap, advanced by Update. accumulationAnimationTime is the
    /// scheduled time of the chain's animations. A chain coroutine sleeps for the difference so
    /// pops keep a steady rhythm, and stops sleeping once the schedule passes 1.5 seconds.
    /// </summary>
    private float waitTime;
    /// <summary>
    /// This is one field, so the chains started by one tap, nested ones included, read and extend a
    /// single common schedule instead of each starting from zero.
    /// </summary>
    private float accumulationAnimationTime;

    /// <summary>
    /// Used in two-tap mode: the group picked by the first tap. A second tap on an equal group (see
    /// CompareCrushBlockSet) crushes it, a tap on another group moves the selection, and null means
    /// nothing is selected.
    /// </summary>
    private CrushBlockSet< BlockControl > touchedSet;
    /// <summary>
    /// Blocks already handed to a crush coroutine but not yet popped. A tap whose group's first
    /// block is in here is dropped as a double touch. CoCrushBlockSpread and CoMergeBlock remove
    /// entries as they handle them.
    /// </summary>
    private CrushBlockSet< BlockControl > prevCrushSet;
    private Data.EpisodePackage episodePackage;
    private int stageScore;
    private int totalScore;
    private int targetScore;
    private float stateElpSec;
    /// <summary>
    /// Touch count passed to Generator.Make. Blocker and layered episodes store it in the record so
    /// a continue can rebuild the board from 80 percent of it.
    /// </summary>
    private int generatorTouchCnt;
    /// <summary>
    /// Best stage reached before this run. In the beginner path, NewGame keeps the score-based
    /// generator for up to two stages past it.
    /// </summary>
    private int prevBestStage;
    private STATE state;
    private PlaySceneHandler.PLAY_MODE playMode;
    public int touchLimit;
    public float timeLimit;
    public int[] usedItems;
    private int needScore;
    /// <summary>
    /// Consecutive score-game stages filled at random because the generator count came out 0. On
    /// the fourth such stage in a row, a random count from 23 to 30 is forced and the counter goes
    /// back to 0.
    /// </summary>
    private int hardCnt;
    /// <summary>
    /// Last TouchCnt seen by AnimationAurora, which acts only when the count has changed.
    /// </summary>
    private int prevTouchCnt;
    /// <summary>
    /// Frozen star count after the last RefreshFrozenStar or board build; a lower current count
    /// tells RefreshFrozenStar that stars were removed this turn.
    /// </summary>
    private int prevFrozenStarCount;
    public bool endStage;
    /// <summary>
    /// Puzzle blocks not yet crushed. It is set from GetStageBlockCount in InitGame and lowered by
    /// each crush and hammer hit.
    /// </summary>
    public int remainBlockCount;
    public ITEM_MODE itemMode;

    /// <summary>
    /// Stage goals for episode play, built by CreateClearConditionForEpisode.
    /// </summary>
    public System.Collections.Generic.List<ClearCondition> clearConditions = new System.Collections.Generic.List<ClearCondition>();
    
    /// <summary>
    /// Raised by ComputeScore with the new total and the block count just scored.
    /// </summary>
    public static event System.Action<int, int> onComputeScore;
    /// <summary>
    /// Raised with the crushed count when a crush coroutine or the last item chain finishes; the
    /// crush coroutines receive it as their callback.
    /// </summary>
    public static event System.Action<int> onCompletePopAnimation;
    /// <summary>
    /// Raised with true for a cleared stage and false for a failed one.
    /// </summary>
    public static event System.Action<bool> onClearStage;
    public static event System.Action<bool> onBecomeStable;
    /// <summary>
    /// Raised with the size of the group or chain a tap affected.
    /// </summary>
    public static event System.Action<int> onTouchedBlock;
    
    #region 속성
    
    public int StageNum
    {
        get { return this.stageNum; }
        set { this.stageNum = value; }
    }

    public int StageScore
    {
        get { return this.stageScore; }
        set { this.stageScore = value; }
    }

    public int TotalScore
    {
        get { return this.totalScore; }
        set { this.totalScore = value; }
    }

    public int TargetScore
    {
        get { return this.targetScore; }
    }

    public float StateElpSec
    {
        get { return this.stateElpSec; }
        set { this.stateElpSec = value; }
    }

    public int GeneratorTouchCnt
    {
        get { return this.generatorTouchCnt; }
    }

    public int PrevBestStage
    {
        get { return this.prevBestStage; }
        set { this.prevBestStage = value; }
    }
    
    public int MinCrushBlockCount
    {
        get { return this.minCrushBlockCount; }
        set { this.minCrushBlockCount = value; }
    }
    
    /// <summary>
    /// Setting the same value does nothing. Moving into IDLE while BlockControl.IsAllBlockStable is
    /// true calls BecomeStable, so this assignment is where end-of-turn checks start. Coroutines
    /// that write the field state directly skip that check.
    /// </summary>
    public STATE State
    {
        get { return state; }
        set
        {
            if ( value == this.state )
            {
                return;
            }
            
            this.state = value;

            if ( this.state == STATE.IDLE && BlockControl.IsAllBlockStable )
            {
                BecomeStable( true );
            }
        }
    }

    /// <summary>
    /// True while prevCrushSet still holds blocks from a tap that are waiting to pop.
    /// </summary>
    public bool IsCrusing
    {
        get { return prevCrushSet != null && prevCrushSet.Count > 0; }
    }
    
    public PlaySceneHandler.PLAY_MODE PlayMode
    {
        get { return this.playMode; }
        set { this.playMode = value; }
    }

    /// <summary>
    /// Puzzle mode counts taps upward. Blocker and layered episodes count remaining moves down from
    /// touchLimit, and a tap's decrement stops at 0.
    /// </summary>
    public int TouchCnt
    {
        get; set;
    }
    
    /// <summary>
    /// Reset by InitGame in puzzle mode and raised by TimePlus.
    /// </summary>
    public float Timer
    {
        get; set;
    }

    /// <summary>
    /// Moves spent this stage. In blocker and layered episodes it rises only while moves remain,
    /// and TouchPlus subtracts the moves it grants.
    /// </summary>
    public int UsedTouchCnt
    {
        get; set;
    }

    public int UsedTimerCnt
    {
        get; set;
    }

    /// <summary>
    /// Restored from the record's usedTime in LoadGame and zeroed whenever a new board is built.
    /// </summary>
    public int UsedTimerCntForLog
    {
        get; set;
    }
    
    #endregion

    void Update()
    {

        // waitTime advances before the state checks, so item pacing keeps running even in NONE,
        // ANIMATE or PAUSE.
        if(isAnimateItem)
        waitTime += Time.deltaTime;
        if ( this.State == STATE.NONE )
        {
            return;
        }

        if ( this.State == STATE.ANIMATE )
        {
            return;
        }

        if(this.State == STATE.PAUSE)
        {
            return;
        }

        // Time spent in active states; handlers reset it to 0 when a tap or effect starts.
        this.stateElpSec += Time.deltaTime;
        // Nothing else runs until BlockControl.IsAllBlockStable is true. This way each settle step
        // sees finished positions, and a tap cannot land during a fall.
        if ( BlockControl.IsAllBlockStable == false)
        {
            return;
        }

        if ( State == STATE.IDLE )
        {
            if ( EnableInput )
            {
                TouchBlock();
            }
        }
        else
        {
            // Settle order is drop, then sweep, then regenerate. A step that starts a move returns
            // true and sets a non-IDLE state, so the next stable frame checks again from the top.
            // IDLE is set only when none of the three moved anything. Example: after a crush,
            // blocks fall (DROP), an emptied column is closed (SWEEP), and then a pass with no
            // moves gives IDLE.
            if ( DropBlocks() )
            {
                State = STATE.DROP;
            }
            else if ( SweepBlocks() )
            {
                State = STATE.SWEEP;
            }
            else if ( ReGenerate() )
            {
                State = STATE.GEN;
            }
            else
            {
                State = STATE.IDLE;
            }
        }
    }

    /// <summary>
    /// Drops the double-touch guard and stops the intro sequence when the board is disabled.
    /// </summary>
    void OnDisable()
    {
        this.prevCrushSet = null;
        if ( this.marchingBlks != null )
        {
            HOTween.Kill( this.marchingBlks );
        }
    }

    public ITEM_MODE ItemMode
    {
        get { return this.itemMode; }
    }

    private BlockerMission blockerMission;

    /// <summary>
    /// Must run before InitGameForEpisode, which calls blockerMission.Init, and before any tap that
    /// updates blocker UI.
    /// </summary>
    public void SetBlockerMission( BlockerMission _blockerMission )
    {
        Debugger.Assert( _blockerMission != null, "BoardControl.SetBlockerMission : blockerMission is null" );

        this.blockerMission = _blockerMission;
    }

    /// <summary>
    /// CONTINUE reloads the total saved after the previous stage: for episode 2 at stage 5 the key
    /// is Episode2_Stage4_Score, episode number 0 uses Stage4_Score, and a missing key gives 0.
    /// LOAD takes stage and total from the record and maps stage 0 to 1. NEXT only advances the
    /// stage and keeps the total. NEW starts at stage 1 with a total of 0.
    /// </summary>
    public void InitGameStageNumAndScore( PlaySceneHandler.PLAY_CONDITION condition )
    {
        Debugger.Assert( true, "BoardControl.InitGameStageNumAndScore : condition is null" );

        this.endStage = false;
        this.clearInfo.Reset();

        switch ( condition )
        {
            case PlaySceneHandler.PLAY_CONDITION.CONTINUE:
            {
                var keyForStageScore = this.episodePackage.num == 0 ? 
                    string.Format( "Stage{0}_Score", this.stageNum - 1 ) : 
                    string.Format( "Episode{0}_Stage{1}_Score", this.episodePackage.num, this.stageNum - 1 );

                this.totalScore = PlayerPrefs.GetInt( keyForStageScore, 0 );
            }
            break;
            
            case PlaySceneHandler.PLAY_CONDITION.LOAD:
            {
                this.totalScore = this.episodePackage.record.score;
                this.stageNum   = this.episodePackage.record.stage;

                if ( this.stageNum == 0 )
                {
                    this.stageNum = 1;
                }
            }
            break;

            case PlaySceneHandler.PLAY_CONDITION.NEXT:
            {
                this.stageNum++;
            }
            break;

            case PlaySceneHandler.PLAY_CONDITION.NEW:
            {
                this.totalScore = 0;
                this.stageNum   = 1;
            }
            break;
        }
    }

    /// <summary>
    /// Prepares an episode stage, and the order matters. The board is cleared and the blocker
    /// mission reset first. episodePackage is stored before InitGameStageNumAndScore reads it for
    /// CONTINUE and LOAD. The target score is computed after the stage number is final. The board
    /// itself is built later by NewGame or LoadGame.
    /// </summary>
    public void InitGameForEpisode( PlaySceneHandler.PLAY_CONDITION condition, Data.EpisodePackage _episodePackage, int stage = 1 )
    {
        Debugger.Assert( true, "BoardControl.InitGameStageForEpisode : condition is null" );
        Debugger.Assert( _episodePackage != null, "BoardControl.InitGameStageForEpisode : episodePackage is null" );

        Scene.Unlock();
        this.endStage = false;
        this.State = STATE.NONE;
        this.itemMode = ITEM_MODE.NONE;

        this.ResetBoard();
        BlockControl.SetInitBlockCount();

        blockerMission.Init();

        this.UsedTimerCntForLog = 0;
        this.episodePackage = _episodePackage;
        
        // Episode number 1 needs groups of 3 to pop; other episodes need 2.
        if (this.episodePackage.num == 1)
        {
            this.MinCrushBlockCount = 3;
        }
        else
        {
            this.MinCrushBlockCount = 2;
        }

        this.timeLimit = 0f;
        this.touchLimit = 0;

        this.UsedTouchCnt = 0;
        this.UsedTimerCnt = 0;
        // One counter per item kind used this stage; LoadGame may replace it with the record's
        // array.
        this.usedItems = new int[6];
        
        this.TouchCnt = 0;

        this.InitGameStageNumAndScore( condition );
        this.goalIncArray = EpisodeHelper.SetTargetScore( episodePackage.num );
        // The target is cumulative, so stage 3 needs the sum of the first three increments.
        this.targetScore = this.GetTargetScore( this.StageNum );
    }

    /// <summary>
    /// Prepares a non-episode stage. State NONE freezes Update while the old board is cleared. The
    /// stage, counters and remaining-block count are set only in PUZZLE mode, and the new board
    /// comes from NewPuzzleGame or NewAdventureGame.
    /// </summary>
    public void InitGame( PlaySceneHandler.PLAY_CONDITION condition, int stage = 1 )
    {
        Debugger.Assert( true, "BoardControl.InitGame : condition is null" );

        Scene.Unlock();
        this.MinCrushBlockCount = 2;

        this.State = STATE.NONE;
        this.itemMode = ITEM_MODE.NONE;

        this.ResetBoard();
        BlockControl.SetInitBlockCount();

        this.UsedTimerCntForLog = 0;

        this.touchLimit = 0;
        this.timeLimit = 0f;
        this.endStage = false;

        if ( this.playMode == PlaySceneHandler.PLAY_MODE.PUZZLE )
        {
            this.stageNum = stage;

            this.TouchCnt = 0;
            this.Timer = 0f;
            this.totalScore = 0;
            this.stageScore = 0;

            this.UsedTouchCnt = 0;
            this.UsedTimerCnt = 0;

            this.remainBlockCount = GetStageBlockCount();
        }
    }

    /// <summary>
    /// Builds a fresh episode board. Score games pick a generator touch count from progress, fill
    /// the grid randomly when that count is 0, and let EpisodeHelper place map features. Blocker
    /// and layered games take move limits and goal blockers from EpisodeHelper and hand them to
    /// blockerMission. Both kinds then compute blocker lives, blank the cells under layered value
    /// 3, save the starting layout, build the objects and enter IDLE.
    /// </summary>
    public void NewGame( bool isContinue = false )
    {
        this.bound.gameObject.SetActive( false );
        
        byte[] blocks = null;
        byte[] layeredBlocks = null;
        byte[] blockerLifes = null;

        if ( this.episodePackage.isScoreGame )
        {
            // Points still missing for this stage's cumulative target.
            this.needScore = this.TargetScore - this.TotalScore;

            // A continued score stage sizes the generator by the points still needed.
            if (isContinue)
            {
                this.generatorTouchCnt = EpisodeHelper.GetGeneratorTouchCount( this.episodePackage, needScore );
            }
            else
            {
                // Beginner path, for episode number 0 while its game-over count is at most 2.
                // Stages 1 to 9 read newbiePack[stage - 1]. After that the score-based count is
                // used up to stage 12, or up to two stages past the previous best. Past both
                // limits no branch assigns the count, so the value from the previous call is
                // reused.
                if (this.episodePackage.num == 0 && DataContainer<Data.Root>.Data.episodePackage[ 0 ].record.gameOverCnt <= 2 )
                {
                    if ( this.stageNum <= 9 )
                    {
                        this.generatorTouchCnt = ( DataContainer<Data.Root>.Data.gameData.newbiePack[ this.stageNum - 1 ] );
                    }
                    else if ( this.stageNum <= 12 || this.stageNum <= PrevBestStage + 2 )
                    {
                        this.generatorTouchCnt = EpisodeHelper.GetGeneratorTouchCount( this.episodePackage, needScore );
                    }
                }
                else
                {
                    // Outside the beginner path, the helper is called with -1 instead of the
                    // missing points.
                    this.generatorTouchCnt = EpisodeHelper.GetGeneratorTouchCount( this.episodePackage, -1 );
                }
            }
            // Forces a generated board after three random ones in a row. Random.Range with ints
            // excludes the upper bound, so the count is 23 to 30.
            if (this.generatorTouchCnt == 0 && hardCnt == 3)
            {
                this.generatorTouchCnt = Random.Range( 23, 31 );
            }

            // A count of 0 fills each cell with a random value from 1 to one less than the number
            // of BLOCK_COLOR names. 0 is never drawn, so no cell starts empty.
            if ( this.generatorTouchCnt == 0 )
            {
                hardCnt++;
                blocks = new byte[AccessOption.CELL_X * AccessOption.CELL_Y];
                for ( int i = 0; i < blocks.Length; i++ )
                {
                    blocks[ i ] = ( byte )Random.Range( 1, System.Enum.GetNames( typeof(BlockControl.BLOCK_COLOR) ).Length );
                }
            }
            else
            {
                hardCnt = 0;
                blocks = Generator.Make( 5, this.generatorTouchCnt, false );
            }

            // Episode number 3 converts the layout with GetChangedBlockForBonusMatch and skips the
            // map step. Other episodes load map info for the stage and let GetBlocks adjust the
            // layout.
            if(this.episodePackage.num == 3)
            {
                blocks = EpisodeHelper.GetChangedBlockForBonusMatch(blocks);
            }
            else
            {
                EpisodeHelper.SetMapInfo(this.episodePackage, this.stageNum);
                blocks = EpisodeHelper.GetBlocks(this.episodePackage, blocks, this.stageNum);
            }
            layeredBlocks = EpisodeHelper.GetLayeredBlocks(this.episodePackage);
        }
        else
        {
            // A continued blocker stage rebuilds from the saved count cut to 80 percent, rounded,
            // with a floor of 8: 15 becomes 12, and 9 becomes 8 (7.2 rounds to 7, below the
            // floor). Moves used and blockers removed are reset and saved along with the new
            // count.
            if (isContinue)
            {
                this.generatorTouchCnt = episodePackage.record.generatorTouchCnt;
                this.generatorTouchCnt = Mathf.Max((int)Mathf.Round(this.generatorTouchCnt * 0.8f), 8);

                episodePackage.record.usedTouchCnt = 0;
                episodePackage.record.removeBlockerCount = 0;
                episodePackage.record.generatorTouchCnt = this.generatorTouchCnt;
                episodePackage.SaveContext();
            }
            else
            {
                // Map info is loaded before the count is chosen. The count is stored so a later
                // continue can shrink it.
                EpisodeHelper.SetMapInfo(this.episodePackage, this.stageNum);
                generatorTouchCnt = EpisodeHelper.GetGeneratorTouchCount(this.episodePackage, -1);
                episodePackage.record.generatorTouchCnt = generatorTouchCnt;
            }

            blocks = Generator.Make(5, generatorTouchCnt, false);
            int blockLimit = -1;
            int blockLayerCount;

            // Clear-blocker games get a four-part result: layout, move limit, blocker count and
            // blocker limit. Other games get layered cells, move limit and layer count, and keep
            // -1 as the blocker limit. In both, the remaining moves start at the limit.
            if ( this.episodePackage.isClearBlockerGame )
            {
                var blocksInfo = EpisodeHelper.GetBlocksInfo( this.episodePackage, blocks, this.stageNum );
                blocks = (byte[])blocksInfo[0];
                this.touchLimit = (int)blocksInfo[ 1 ];
                blockLayerCount = (int)blocksInfo[ 2 ];
                blockLimit = (int)blocksInfo[3];

                this.TouchCnt = this.touchLimit;
                layeredBlocks = EpisodeHelper.GetLayeredBlocks(this.episodePackage);
            }
            else
            {
                var layeredBlocksInfo = EpisodeHelper.GetLayeredBlocksInfo( this.episodePackage );
                layeredBlocks   = (byte[])layeredBlocksInfo[0];
                this.touchLimit = (int)layeredBlocksInfo[1];

                blockLayerCount = (int)layeredBlocksInfo[2];

                this.TouchCnt = this.touchLimit;
                blocks = EpisodeHelper.GetBlocks(this.episodePackage, blocks, this.stageNum);
            }

            // The goal blockers depend on the counts chosen in either branch above, so this call
            // must follow them.
            var goalBlockers = EpisodeHelper.GetGoalBlocker(this.episodePackage, blockLayerCount, blockLimit );
            this.blockerMission.InitForBlockers( goalBlockers );
        }

        // Lives are computed from the final layout, after EpisodeHelper has changed it.
        blockerLifes = EpisodeHelper.GetBlockerLifes(episodePackage, blocks, this.touchLimit, StageNum, isContinue);

        // Blanking comes before saving and building, so the stored start layout and the built
        // board agree on which cells are empty.
        this.ChangeBoard(blocks, layeredBlocks);
        this.SaveInitBakedBlocks( blocks, layeredBlocks, blockerLifes );
        
		this.UsedTouchCnt = 0;
		this.UsedTimerCntForLog = 0;
		this.StageScore = 0;

        // Normal blocks are built before layered ones. In episode or puzzle mode, Byte2Board also
        // sends the stage-start analytics event.
        this.Byte2Board( blocks, blockerLifes );
        if ( layeredBlocks != null )
        {
            this.Byte2LayeredBoard( layeredBlocks );
        }

        // Entering IDLE through the property may call BecomeStable at once if the board is already
        // stable.
        this.State = STATE.IDLE;
        // Sets the baseline so the first RefreshFrozenStar compares against the stars the board
        // was built with.
        prevFrozenStarCount = BlockControl.frozenstars.Count;
    }
    
    /// <summary>
    /// Clears, in place, each block whose layered cell holds value 3. With no layered layout,
    /// nothing changes.
    /// </summary>
    void ChangeBoard(byte[] blocks, byte[] layeredBlocks)
    {
        if (layeredBlocks == null)
            return;
        
        for (int i = 0, length = layeredBlocks.Length ; i < length; ++i)
        {
            if (layeredBlocks[i] == 3)
            {
                blocks[i] = 0;    
            }
        }
    }

    /// <summary>
    /// Builds a board from a string of single digits, one per cell in column-major order;
    /// subtracting the code of '0' turns the character '3' into block value 3. The string needs at
    /// least CELL_X * CELL_Y characters. Lives are all 0, and scores and counters are reset.
    /// </summary>
    public void LoadGameForEditor( string strBlock )
    {
        byte[] blocks = new byte[AccessOption.CELL_X * AccessOption.CELL_Y];
        for ( int i = 0; i < blocks.Length; i++ )
        {
            blocks[ i ] = ( byte )( System.Convert.ToInt32( strBlock[ i ] ) - '0' );
        }

        this.totalScore = 0;
        this.stageScore = 0;
		this.UsedTouchCnt = 0;
        this.UsedTimerCntForLog = 0;
        this.Byte2Board( blocks, null );
        this.State = STATE.IDLE;
    }

    /// <summary>
    /// Sends the analytics end event once per started stage. A success with a positive star count
    /// reports the stars; anything else reports -1. State NONE then freezes Update.
    /// </summary>
    public void QuitGame( bool isSuccess, int starCount = -1 )
    {
        if ( this.State != STATE.NONE && isStartDwatt == true )
        {
            if(isSuccess == true && starCount > 0)
            {
                DWATTHelper.endStageEvent(true, starCount);
            }
            else
            {
                DWATTHelper.endStageEvent(isSuccess, -1);
            }

            this.isStartDwatt = false;
        }

        this.State = STATE.NONE;
        this.StateElpSec = 0f;
    }

    /// <summary>
    /// Syncs block objects with a column-major array: with CELL_Y rows, cell (x, y) reads index x *
    /// CELL_Y + y. Value 0 returns an existing block to the pool. Any other value reuses the block
    /// already in that cell, or takes a new one from the pool, then resets it and initialises it
    /// with its life (0 when lifes is null).
    /// </summary>
    public void Byte2Board( byte[] board, byte[] lifes )
    {
        int idx = 0;
        for ( int x = 0; x < AccessOption.CELL_X; x++ )
        {
            for ( int y = 0; y < AccessOption.CELL_Y; y++ )
            {
                byte curBlk = board[ idx ];
                var block = BlockControl.Get( x, y );
                if ( curBlk == 0 )
                {
                    if ( block != null )
                    {
                        BMPool.Abandon( block.gameObject );
                    }
                }
                else
                {
                    if ( block == null )
                    {
                        var newBlock = BMPool.GetItem( "Block", this.transform );
                        newBlock.name = "BLOCK_" + idx;
                        block = newBlock.GetComponent< BlockControl >();
                    }

                    block.Reset();
                    
                    if ( lifes == null )
                    {
                        block.Init( x, y, curBlk, 0 );
                    }
                    else
                    {
                        block.Init( x, y, curBlk, lifes[ idx ] );
                    }
                }
                idx++;
            }
        }

        // Starts the analytics stage event the first time a board is built for this stage. Episode
        // names drop spaces, so a display name of "A B" at stage 4 gives Episode-AB_4.
        if ( playMode == PlaySceneHandler.PLAY_MODE.EPISODE )
        {
            var packageName = "Episode-" + this.episodePackage.display.Replace(" ", string.Empty);
            if (this.isStartDwatt == false)
                DWATTHelper.startStageEvent(string.Format("{0}_{1}", packageName, this.StageNum));
            isStartDwatt = true;
        }
        else if ( playMode == PlaySceneHandler.PLAY_MODE.PUZZLE )
        {
            if (isStartDwatt == false)
                DWATTHelper.startStageEvent(string.Format("Puzzle_{0}", this.StageNum));
            isStartDwatt = true;
        }
    }

    /// <summary>
    /// Syncs layered objects the same way, except that idx advances before the name is built, so a
    /// layered object's name suffix is its index plus 1. Cells whose value is not 3, including
    /// empty ones, are collected as positions for the outline. The outline is shown only for the
    /// varietypopstar package and is offset half a cell to line up with the grid.
    /// </summary>
    public void Byte2LayeredBoard( byte[] board )
    {
        int idx = 0;
        var layeredBlockPositions = new List< Point >();
        for ( int x = 0; x < AccessOption.CELL_X; x++ )
        {
            for ( int y = 0; y < AccessOption.CELL_Y; y++ )
            {
                byte curBlk = board[ idx++ ];
                var block = LayeredBlockControl.Get( x, y );

                if ( curBlk != 3 )
                {
                    layeredBlockPositions.Add( new Point( x, y ) );
                }

                if ( curBlk == 0 )
                {
                    if ( block != null )
                    {
                        BMPool.Abandon( block.gameObject );
                    }
                }
                else
                {
                    if ( block == null )
                    {
                        var newBlock = BMPool.GetItem( "LayeredBlock", this.transform );
                        newBlock.name = "LAYERED_BLOCK_" + idx;
                        block = newBlock.GetComponent< LayeredBlockControl >();
                    }

                    block.Reset();
                    block.Init( x, y, curBlk );
                }
            }
        }

        if ( this.episodePackage.name == "varietypopstar" )
        {
            this.bound.gameObject.SetActive( true );
            var position = Vector3.zero;
            position.y += AccessOption.CELL_SCALE * 0.5f - 0.02f;
            position.x += AccessOption.CELL_SCALE * 0.5f;
            this.bound.blockScale = AccessOption.CELL_SCALE;
            this.bound.transform.localPosition = position;
            this.bound.SetBlockPositions( layeredBlockPositions.ToArray() );
        }
    }

    /// <summary>
    /// Snapshot of the board as two column-major arrays: block values and lives. Lives are written
    /// only for blockers and are 0 elsewhere.
    /// </summary>
    public object[] Board2Byte()
    {
        int idx = 0;
        object[] retArr = new object[ 2 ];
        byte[] retArrB = new byte[ AccessOption.CELL_X * AccessOption.CELL_Y ];
        byte[] retArrLifes = new byte[AccessOption.CELL_X * AccessOption.CELL_Y];
        for ( int x = 0; x < AccessOption.CELL_X; x++ )
        {
            for ( int y = 0; y < AccessOption.CELL_Y; y++ )
            {
                var block = BlockControl.Get( x, y );
                if ( block != null )
                {
                    retArrB[ idx ] = ( byte )block.BlockNum;
                    if ( block.BlockType == BlockControl.BLOCK_TYPE.BLOCKER )
                    {
                        retArrLifes[idx] = ( byte )block.Life;
                    }
                    else
                    {
                        retArrLifes[idx] = 0;
                    }
                }
                else
                {
                    retArrB[ idx ] = 0;
                    retArrLifes[idx] = 0;
                }
                idx++;
            }
        }

        retArr[ 0 ] = retArrB;
        retArr[ 1 ] = retArrLifes;
        return retArr;
    }

    /// <summary>
    /// Layered snapshot in the same cell order; empty cells are 0.
    /// </summary>
    public byte[] LayeredBoard2Byte()
    {
        int idx = 0;
        byte[] retArrB = new byte[ AccessOption.CELL_X * AccessOption.CELL_Y ];
        for ( int x = 0; x < AccessOption.CELL_X; x++ )
        {
            for ( int y = 0; y < AccessOption.CELL_Y; y++ )
            {
                var block = LayeredBlockControl.Get( x, y );
                if ( block != null )
                {
                    retArrB[ idx ] = ( byte )block.BlockNum;
                }
                else
                {
                    retArrB[ idx ] = 0;
                }
                idx++;
            }
        }

        return retArrB;
    }

    /// <summary>
    /// An all-empty board array of the grid size.
    /// </summary>
    public byte[] Board2Zero()
    {
        int idx = 0;
        byte[] retArrB = new byte[ AccessOption.CELL_X * AccessOption.CELL_Y ];
        for ( int x = 0; x < AccessOption.CELL_X; x++ )
        {
            for ( int y = 0; y < AccessOption.CELL_Y; y++ )
            {
                retArrB[ idx ] = 0;
                idx++;
            }
        }

        return retArrB;
    }

    /// <summary>
    /// Recolours the remaining blocks in a shuffled order held in randomCrushIndex.
    /// BMTool.ExecuteForEachRandomIndex supplies indices over 0..Count-1, and the callback stops it
    /// once the array is full. With one block or none, the order is just [0]; with none, the loop
    /// in CoChangeBlockColor does not run.
    /// </summary>
    public void ChangeRemainBlockColor()
    {
        var changeTargetBlocks   = this.GetRemainBlocks();
        var changeTargetBlockSet = new CrushBlockSet<BlockControl>();
        
        for ( int i = 0; i < changeTargetBlocks.Count; i++ )
        {
            changeTargetBlockSet.Add( changeTargetBlocks[i] );
        }

        var randomCrushIndex = (changeTargetBlocks.Count >= 1) ? new int[changeTargetBlocks.Count] : new int[1];

        if ( changeTargetBlocks.Count > 1 )
        {
            var randomIndex = 0;
            BMTool.ExecuteForEachRandomIndex( 0, changeTargetBlocks.Count - 1, index =>
            {
                randomCrushIndex[randomIndex++] = index;
                if ( randomIndex >= changeTargetBlocks.Count )
                {
                    return false;
                }

                return true;
            } );
        }
        else
        {
            randomCrushIndex[0] = 0;
        }

        if ( changeTargetBlockSet != null )
        {
            StartCoroutine( CoChangeBlockColor( changeTargetBlockSet, randomCrushIndex, 0.3f ) );
            this.StateElpSec = 0f;
        }
    }
    
    /// <summary>
    /// Takes effect on the next tap that ActionTouchedBlock handles.
    /// </summary>
    public void SetItemMode( ITEM_MODE _itemMode )
    {
        Debugger.Assert( true, "BoardControl.SetItemMode : itemMode is null" );

        this.itemMode = _itemMode;
    }
    
    /// <summary>
    /// Resumes a stage from the episode record. Score games resume when any baked cell is non-zero.
    /// Blocker and layered games first rebuild the move limit and the blocker mission, then resume
    /// while moves remain. Otherwise a new board is made. Ending in POP makes Update run a settle
    /// pass before the first tap.
    /// </summary>
    public void LoadGame( bool isTutorial )
    {
        this.bound.gameObject.SetActive( false );
        
        Debugger.Assert( this.episodePackage.record.bakedBlocks != null );

        int idx = 0;
        bool isNewGame = true;
        if ( this.episodePackage.isScoreGame )
        {
            for ( int x = 0; x < AccessOption.CELL_X; x++ )
            {
                for ( int y = 0; y < AccessOption.CELL_Y; y++ )
                {
                    // The break leaves only the inner loop, but the first non-zero cell has
                    // already decided the result.
                    byte isExist = this.episodePackage.record.bakedBlocks[ idx++ ];
                    if ( isExist != 0 )
                    {
                        isNewGame = false;
                        break;
                    }
                }
            }
        }
        else
        {
            // A tutorial start sets the saved table indices to -1 and takes its move limit and
            // missions from the tutorial map.
            if ( isTutorial == true )
            {
                this.episodePackage.record.prevMoveCountIndex = -1;
                this.episodePackage.record.prevBlockerCountIndex = -1;
                this.episodePackage.SaveContext();
                
                this.touchLimit      = this.episodePackage.tutorialMapData.touchLimit;
                this.TouchCnt        = this.touchLimit;
                
                this.blockerMission.LoadBlockerMission( this.episodePackage.tutorialMapData.blockerMissions );
            }
            else
            {
                var prevMoveCountIndex   = this.episodePackage.record.prevMoveCountIndex;
                var prevBlockerCountIndex = this.episodePackage.record.prevBlockerCountIndex;

                // Indices left at -1 by a tutorial start keep the tutorial's move limit, and the
                // moves already used are subtracted.
                if ( prevMoveCountIndex == -1 && prevBlockerCountIndex == -1 )
                {
                    this.touchLimit      = this.episodePackage.tutorialMapData.touchLimit;
                    this.TouchCnt        = touchLimit - episodePackage.record.usedTouchCnt;
                    
                    // Records that still count removed blockers, or that have no mission string,
                    // are converted once by DataMigrationForBlockerMission before the mission
                    // loads.
                    if ( this.episodePackage.record.removeBlockerCount > 0 || this.episodePackage.record.blockerMissions == null )
                    {
                        this.DataMigrationForBlockerMission( 0, true );
                    }
                    
                    this.blockerMission.LoadBlockerMission( this.episodePackage.record.blockerMissions );
                }
                else
                {
                    // Otherwise the saved indices pick the move limit and blocker limit from the
                    // map table, and the helper turns the blocker limit into the count for this
                    // game type.
                    var mapTableInfo          = EpisodeHelper.GetMapTableInfo( this.episodePackage, prevMoveCountIndex, prevBlockerCountIndex );
                    this.touchLimit           = mapTableInfo[ 0 ];
                    var blockLimit            = mapTableInfo[ 1 ];
                    var mapNum                = this.episodePackage.record.mapNum;
                    int blockLayerCount;

                    if ( this.episodePackage.isClearBlockerGame )
                    {
                        blockLayerCount = EpisodeHelper.GetBlockerCount( this.episodePackage, blockLimit, mapNum );
                    }
                    else
                    {
                        blockLayerCount = EpisodeHelper.GetLayeredBlockCount( this.episodePackage, blockLimit, mapNum );
                    }

                    this.TouchCnt             = this.touchLimit - this.episodePackage.record.usedTouchCnt;
                    
                    if ( this.episodePackage.record.removeBlockerCount > 0 || this.episodePackage.record.blockerMissions == null )
                    {
                        this.DataMigrationForBlockerMission( blockLayerCount, false );
                    }
                    
                    this.blockerMission.LoadBlockerMission( this.episodePackage.record.blockerMissions );
                }
            }

            // A record with moves left is resumed; one with none starts a new board.
            if ( this.TouchCnt > 0 )
            {
                isNewGame = false;
            }
        }

        if ( isNewGame )
        {
            this.NewGame();
        }
        else
        {
            // Restores the baked layout and lives, then the counters saved with them.
            this.Byte2Board( this.episodePackage.record.bakedBlocks, this.episodePackage.record.bakedBlockerLifes );
            if ( this.episodePackage.record.bakedLayeredBlocks != null )
            {
                this.Byte2LayeredBoard( this.episodePackage.record.bakedLayeredBlocks );
            }

            this.UsedTouchCnt = this.episodePackage.record.usedTouchCnt;
            this.UsedTimerCntForLog = this.episodePackage.record.usedTime;
            this.StageScore = this.episodePackage.record.stageScore;
            if (this.episodePackage.record.usedItems != null )
            {
                this.usedItems = this.episodePackage.record.usedItems;
            }
        }
        
        // Baseline for RefreshFrozenStar, as in NewGame.
        this.prevFrozenStarCount = BlockControl.frozenstars.Count;
        this.State = STATE.POP;
    }


    /// <summary>
    /// Rewrites the record's blocker progress into the mission string "blockNum,blockLimit,remain".
    /// The tutorial reads its number and limit from the first two fields of the tutorial mission
    /// string. Clear-blocker games derive the number from the first baked blocker that is neither a
    /// move bomb nor an aurora bomb. Layered games use the first positive layered value, negated.
    /// </summary>
    private void DataMigrationForBlockerMission( int blockLimit, bool isTutorial )
    {
        int blockNum = 0;

        if ( isTutorial )
        {
            var blockDatas = this.episodePackage.tutorialMapData.blockerMissions.Split( ',' );
            blockLimit = System.Convert.ToInt32( blockDatas[ 1 ] );
            blockNum = System.Convert.ToInt32( blockDatas[ 0 ] );
        }
        else
        {
            if ( this.episodePackage.isClearBlockerGame )
            {
                var bakedBlocks = this.episodePackage.record.stageBakedBlocks.Split( ',' );
                for ( int i = 0, bakedBlocksLength = bakedBlocks.Length; i < bakedBlocksLength; i++ )
                {
                    var blockType = BlockControl.GetBlockType( bakedBlocks[ i ] );
                    var blockBlocker = BlockControl.GetBlockBlocker( bakedBlocks[ i ] );

                    if ( blockType == BlockControl.BLOCK_TYPE.BLOCKER &&
                         blockBlocker != BlockControl.BLOCK_BLOCKER.MOVEBOMB &&
                         blockBlocker != BlockControl.BLOCK_BLOCKER.AURORABOMB )
                    {
                        blockNum = System.Convert.ToInt32( bakedBlocks[ i ] );
                        // Steps the value back once for each blockerLifes entry, from this
                        // blocker's index downward, until one with life 1. If blockerLifes holds 2
                        // at this index and 1 just below it, a baked value v becomes v - 1.
                        for ( int j = (int)blockBlocker; j >= 0; j-- )
                        {
                            var curBlockerLife = BlockControl.blockerLifes[ j ];
                            if ( curBlockerLife == 1 )
                            {
                                break;
                            }

                            blockNum--;
                        }

                        break;
                    }
                }
            }
            else if ( this.episodePackage.isClearLayeredBlockGame )
            {
                var bakedBlocks = this.episodePackage.record.stageBakedLayeredBlocks.Split( ',' );
                for ( int i = 0, bakedBlocksLength = bakedBlocks.Length; i < bakedBlocksLength; i++ )
                {
                    var layeredBlockType = System.Convert.ToInt32( bakedBlocks[ i ] );
                    if ( layeredBlockType > 0 )
                    {
                        // Layered values are stored negated, matching the -BlockNum keys used for
                        // layered pieces elsewhere in this class.
                        blockNum = layeredBlockType * -1;
                        break;
                    }
                }
            }
        }

        Debugger.Assert( blockNum != 0, "DataMigrationForBlockerMission.blockNum == 0" );

        // Remaining blockers are the limit minus those removed, not below 0: limit 20 with 7
        // removed saves "n,20,13". removeBlockerCount is then zeroed and the string is set, so
        // LoadGame does not repeat this conversion for the same record.
        if ( blockNum != 0 )
        {
            var remainBlockCount = Mathf.Max( 0, blockLimit - this.episodePackage.record.removeBlockerCount );
            this.episodePackage.record.blockerMissions = string.Format( "{0},{1},{2}", blockNum, blockLimit, remainBlockCount );
            this.episodePackage.record.removeBlockerCount = 0;
            this.episodePackage.SaveContext();
        }
    }

    /// <summary>
    /// Runs on each IDLE frame while input is enabled. A raycast from the pointer finds the block
    /// under it, but a touch is handled only on the frame the primary button goes down. Normal
    /// blocks, items, blockers and combinations each go to their own handler.
    /// </summary>
    private void TouchBlock()
    {
        BlockControl bc = null;
        Vector3 pos = Input.mousePosition;
        RaycastHit hit;
        Ray ray = cam.ScreenPointToRay(pos);
        if(Physics.Raycast(ray, out hit))
        {
            bc = hit.collider.gameObject.GetComponent<BlockControl>();
        }
        if ( bc != null && Input.GetMouseButtonDown( 0 ) )
        {
            isAnimationShiningCube = false;
            if ( bc.BlockType == BlockControl.BLOCK_TYPE.BLOCK )
            {
                ActionTouchedBlock( bc );
            }
            else if ( bc.BlockType == BlockControl.BLOCK_TYPE.ITEM )
            {
                ActionTouchedBlockItem( bc );
            }
            else if ( bc.BlockType == BlockControl.BLOCK_TYPE.BLOCKER )
            {
                // A plain colourless blocker reacts only to the hammer or the stick. A coloured
                // blocker pops with its colour group. A blocker that clears from neighbours, coloured
                // or not, just wobbles.
                if (this.itemMode == ITEM_MODE.ICE_HAMMER || this.itemMode == ITEM_MODE.MAGIC_STICK || (bc.ColorType > 0 && !bc.IsClearNeighbor))
                {
                    ActionTouchedBlock( bc );
                }
                else if ( bc.IsClearNeighbor )
                {
                    bc.AnimationNotMove( false );
                }
            }
            else if ( bc.BlockType == BlockControl.BLOCK_TYPE.COMBINATION)
            {
                ActionTouchedBlockCombination(bc);
            }
        }

        // Independently of input: while BlockShine.Count is under 3, there is a 20 percent chance
        // per frame to put a shine on a random cell holding a normal block. The shine is offset up
        // and left by 0.37 of a cell and one unit lower in z.
        if(BlockShine.Count < 3 && UnityEngine.Random.value < 0.2f)
        {
            int rx = UnityEngine.Random.Range(0, AccessOption.CELL_X);
            int ry = UnityEngine.Random.Range(0, AccessOption.CELL_Y);
            bc = BlockControl.Get(rx, ry);
            if(bc != null &&bc.BlockType == BlockControl.BLOCK_TYPE.BLOCK)
            {
                var go = BMPool.GetItem("BlockShine",null);
                pos = bc.transform.position
                - new Vector3(AccessOption.CELL_SCALE * 0.37f, -AccessOption.CELL_SCALE * 0.37f, 1);
                go.transform.position = pos;
            }
        }
        
    }
    
    /// <summary>
    /// Decides what a touched group of two or more items destroys. aItemCount collects the counts
    /// of stars (0), bigbangs (1) and UFOs (2). Two UFOs take the remaining blocks in random order;
    /// a UFO with any other item takes the blocks of that UFO's colour; two bigbangs take a 7 by 7
    /// square; a bigbang with a star takes a three-wide cross; two stars take a full cross. bc is
    /// moved to the last UFO found, which is the effect origin, and is placed last in UFO results.
    /// </summary>
    private List< BlockControl > GetMatchedBlocksByItems( ref int[] aItemCount, List< BlockControl > itemSet, ref BlockControl bc )
    {
        var ufoColor = 0;
        var effectOrigin = bc;
        for ( int i = 0, itemSetCount = itemSet.Count; i < itemSetCount; i++ )
        {
            if ( itemSet[i].BlockItem == BlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL ||
                    itemSet[i].BlockItem == BlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW )
            {
                aItemCount[ 0 ]++;
            }
            else if ( itemSet[i].BlockItem == BlockControl.BLOCK_ITEM.BIGBANG )
            {
                aItemCount[ 1 ]++;
            }
            else if ( itemSet[i].BlockItem == BlockControl.BLOCK_ITEM.UFO )
            {
                ufoColor = itemSet[ i ].ColorType;
                effectOrigin = itemSet[ i ];
                aItemCount[ 2 ]++;
            }
        }

        bc = effectOrigin;
        var retSet = new List< BlockControl >();
        if ( aItemCount[ 2 ] >= 2 )
        {
            retSet = this.GetRemainBlocks( 1 );
            retSet.Remove( bc );
            retSet.Add( bc );
        }
        else
        {
            // Example: a group of one UFO and one bigbang gives counts [0, 1, 1], so this colour
            // branch is taken rather than the bigbang branch.
            if ( aItemCount[ 2 ] > 0 && (aItemCount[ 1 ] > 0 || aItemCount[ 0 ] > 0) )
            {
                retSet = this.MatchedBlockByColor( ufoColor );
                retSet.Remove( bc );
                retSet.Add( bc );
            }
            else
            {
                if ( aItemCount[ 1 ] >= 2 )
                {
                    retSet = this.GetNeighboringBlocks( bc, 3 ).ToList();
                }
                else if ( aItemCount[ 1 ] > 0 && aItemCount[ 0 ] > 0 )
                {
                    retSet = this.GetBlocksByShootingstarAndBigbang( bc );
                }
                else if ( aItemCount[ 0 ] >= 2 )
                {
                    retSet = this.GetBlocksByShootingstarItem( bc );
                }
            }
        }

        // 펭귄블록은 터트리지 않는다.
        return retSet.Where( b => b.BlockType != BlockControl.BLOCK_TYPE.PENGUIN ).ToList();
    }

    /// <summary>
    /// Returns the area of a single item, and sets how many of its blocks animate per pacing step.
    /// A star takes its column or row, one block at a time. A bigbang takes its 3 by 3 square, nine
    /// at once. A UFO takes every block of its colour except clear-neighbour blockers, with the UFO
    /// last. Anything that is not an item gives an empty list.
    /// </summary>
    private List< BlockControl > GetMatchedBlocksByItem( BlockControl bc, ref int animateBlockCountAtOnce )
    {
        var retSet = new List< BlockControl >();

        if (bc.BlockType == BlockControl.BLOCK_TYPE.ITEM)
        {
            if ( bc.BlockItem == BlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL )
            {
                animateBlockCountAtOnce = 1;
                retSet = this.GetBlocksByShootingstarItem( bc, true );
            }
            else if ( bc.BlockItem == BlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW )
            {
                animateBlockCountAtOnce = 1;
                retSet = this.GetBlocksByShootingstarItem( bc, false );
            }
            else if ( bc.BlockItem == BlockControl.BLOCK_ITEM.BIGBANG )
            {
                animateBlockCountAtOnce = 9;
                retSet = this.GetNeighboringBlocks( bc, 1 ).ToList();
            }
            else if ( bc.BlockItem == BlockControl.BLOCK_ITEM.UFO )
            {
                animateBlockCountAtOnce = 1;
                retSet = this.MatchedBlockByColor( bc.ColorType );
                retSet.Remove( bc );
                retSet.Add( bc );
            }
        }

        // 펭귄블록은 터트리지 않는다.
        return retSet.Where( block => block.BlockType != BlockControl.BLOCK_TYPE.PENGUIN ).ToList();
    }

    /// <summary>
    /// Runs the combined effect of an item group after the 0.5 second merge started alongside it.
    /// Two UFOs play as one UFO chain. A UFO with other items first turns each block of its colour
    /// into a new item, with lightning and 0.1 seconds between blocks. It then removes the UFO,
    /// drops and regenerates, and lets those new items fire even inside cages. Other combinations
    /// set a wider effect and its group size. The chain itself runs in CoActionTouchedBlockItem.
    /// </summary>
    private IEnumerator CoActionTouchedBlockItems( int[] aItemCount, List< BlockControl > crushList, BlockControl bc,
        List< BlockControl > items, List< BlockControl > visited )
    {
        yield return new WaitForSeconds(0.5f);
        
        bool isForceBreakBrickInCage = false;
        var animateBlockCountAtOnce = 1;
        var blockItem               = bc.BlockItem;
        if ( aItemCount[ 2 ] >= 2 )
        {
            animateBlockCountAtOnce = 1;
            blockItem = BlockControl.BLOCK_ITEM.UFO;
        }
        else
        {
            if ( aItemCount[ 2 ] > 0 && ( aItemCount[ 1 ] > 0 || aItemCount[ 0 ] > 0 ) )
            {
                isForceBreakBrickInCage = true;
                int bcIndex = -1;
                var toPos = bc.transform.position;
                toPos.x += -AccessOption.CELL_SCALE * 0.4f;
                toPos.y += AccessOption.CELL_SCALE * 0.8f;
                toPos.z += -1.1f;
                if ( aItemCount[ 1 ] > 0 )
                {
                    blockItem = BlockControl.BLOCK_ITEM.BIGBANG;
                }
                else
                {
                    blockItem = BlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL;
                }

                for ( int i = 0, cnt = crushList.Count; i < cnt; i++ )
                {
                    if ( crushList[ i ] == bc )
                    {
                        bcIndex = i;
                        continue;
                    }

                    var fromPos = crushList[ i ].transform.position;
                    fromPos.y += AccessOption.CELL_SCALE * 0.5f;
                    fromPos.z += -1.1f;
                    var go = BMPool.GetItem("Lightning", null);
                    go.GetComponent< Lightning >().EmitLightning(fromPos, toPos, 0.5f);
                    BMSoundHelper.Play("ufo_sfx", false);
                    yield return new WaitForSeconds(0.1f);

                    int x = crushList[ i ].X;
                    int y = crushList[ i ].Y;

                    // Each converted block is re-initialised in place: with a fixed value when a
                    // bigbang was in the group, otherwise 21 or 22 at random (the int Random.Range
                    // excludes 23).
                    crushList[ i ].Reset();
                    if ( aItemCount[ 1 ] > 0 )
                    {
                        animateBlockCountAtOnce = 4;
                        crushList[ i ].Init( x, y, (byte)23, 0 );
                    }
                    else
                    {
                        animateBlockCountAtOnce = 1;
                        crushList[ i ].Init( x, y, (byte)Random.Range( 21, 23 ), 0 );
                    }
                }

                // The UFO itself is not converted, so it is taken out of the list the new items
                // will fire from.
                if ( bcIndex != -1 )
                {
                    crushList.RemoveAt( bcIndex );
                }
                
                yield return new WaitForSeconds( 0.2f );
                // The UFO is logically crashed, and DROP then GEN are run here with a wait after
                // each, so the converted items have settled before the chain fires.
                bc.LogicalCrashBlock();
                DropBlocks();
                State = STATE.DROP;
                yield return new WaitForSeconds( 0.5f );
                ReGenerate();
                State = STATE.GEN;
                yield return new WaitForSeconds( 1f );
            }
            else
            {
                if ( aItemCount[ 1 ] >= 2 )
                {
                    blockItem = BlockControl.BLOCK_ITEM.BIGBANG;
                    animateBlockCountAtOnce = 49;
                }
                else if ( aItemCount[ 1 ] > 0 && aItemCount[ 0 ] > 0 )
                {
                    blockItem = BlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL;
                    animateBlockCountAtOnce = 6;
                    bc.AnimationBigShootingStar();
                }
                else if ( aItemCount[ 0 ] >= 2 )
                {
                    blockItem = BlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL;
                    animateBlockCountAtOnce = 2;
                    bc.AnimationShootingStar( false, true, false );
                }
            }
        }
        // Pacing restarts here, after the conversion and merge delays, so those delays do not
        // count against the 1.5 second schedule.
        this.waitTime = 0f;
        this.accumulationAnimationTime = 0f;

        // Started even with nothing left to pop (a UFO with no other block of its colour), since
        // the copy that empties items is the one that ends the chain and unlocks the scene.
        StartCoroutine( CoActionTouchedBlockItem( crushList, bc, items, visited, animateBlockCountAtOnce, blockItem, isForceBreakBrickInCage ) );
        
    }

    /// <summary>
    /// Pops one item's list in order and fires any other item it reaches. items tracks running
    /// chains: bc joins on entry and leaves at the end, and the chain that leaves the list empty
    /// sets POP, raises onCompletePopAnimation, scores blockCount and unlocks the scene taken at
    /// the tap. visited is the same list for all chains from one tap, so a block is handled once
    /// even when areas overlap or repeat.
    /// </summary>
    private IEnumerator CoActionTouchedBlockItem( List< BlockControl > crushList, BlockControl bc,
        List< BlockControl > items, List< BlockControl > visited, int animateBlockCountAtOnce,
        BlockControl.BLOCK_ITEM blockItem, bool isForceBreakBrickInCage )
    {
        var isClearLayeredBlockGame = this.episodePackage != null && this.episodePackage.isClearLayeredBlockGame;
        if ( blockItem == BlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL ||
                blockItem == BlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW )
        {
            BMSoundHelper.Play( "shootingstar_sfx" );
        }
        else if ( blockItem == BlockControl.BLOCK_ITEM.BIGBANG )
        {
            BMSoundHelper.Play( "bigbang_sfx" );
        }

        items.Add( bc );

        var i = 0;
        var animateTime = 0f;
        // Pacing step per scheduled group: 0.05 seconds for stars and UFOs and 0.03 for a bigbang.
        // A non-item origin leaves it at 0.
        if (bc.BlockType == BlockControl.BLOCK_TYPE.ITEM)
        {
            if ( bc.BlockItem == BlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL )
            {
                animateTime = 0.05f;
            }
            else if ( bc.BlockItem == BlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW )
            {
                animateTime = 0.05f;
            }
            else if ( bc.BlockItem == BlockControl.BLOCK_ITEM.BIGBANG )
            {
                animateTime = 0.03f;
            }
            else if ( bc.BlockItem == BlockControl.BLOCK_ITEM.UFO )
            {
                animateTime = 0.05f;
            }
        }

        var parm = new object[2];
        var isLayeredBlock = false;
        while ( crushList.Count > 0 )
        {
            var cur = crushList[ 0 ];
            crushList.RemoveAt( 0 );

            // Blocks already handled, or no longer on the grid (negative X or Y), are skipped
            // without advancing i.
            if ( visited.Contains( cur ) || cur.X < 0 || cur.Y < 0 )
            {
                continue;
            }

            visited.Add( cur );
            // Counted before the cage check, so a caged block still adds to the score.
            this.blockCount++;
            
            // The layered cover is hit first. A cage stops the block under it, except in the UFO
            // conversion case, where a caged item still fires.
            var lbc = LayeredBlockControl.Get( cur.X, cur.Y );
            if ( lbc != null )
            {
                lbc.Crush(this.blockerMission.GetBlockerIcon(-lbc.BlockNum));

                if ( isClearLayeredBlockGame )
                {
                    this.UpdateBlockerUI( lbc );
                }

                isLayeredBlock = true;
                if ( lbc.BlockType == LayeredBlockControl.BLOCK_TYPE.CAGE )
                {
                    if ( bc.BlockType == BlockControl.BLOCK_TYPE.ITEM && isForceBreakBrickInCage &&
                            cur.BlockType == BlockControl.BLOCK_TYPE.ITEM )
                    {
                        // 무시
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            
            // An item reached by another item's blast starts its own chain on the shared lists,
            // and that chain runs alongside this one.
            if ( bc != cur && cur.BlockType == BlockControl.BLOCK_TYPE.ITEM )
            {
                int animatedBlockCount = 1;
                var itemSet = GetMatchedBlocksByItem( cur, ref animatedBlockCount );
                if ( itemSet.Count > 0 )
                {
                    StartCoroutine( CoActionTouchedBlockItem( itemSet, cur, items, visited, animatedBlockCount, cur.BlockItem, isForceBreakBrickInCage ) );
                }
            }

            // Blockers and combination blocks play their own hit animation; a combination sets POP
            // when its animation completes.
            if ( cur.BlockType == BlockControl.BLOCK_TYPE.BLOCKER || cur.BlockType == BlockControl.BLOCK_TYPE.COMBINATION)
            {
                var isClearBlockerGame = this.episodePackage.isClearBlockerGame;
                if (cur.BlockType == BlockControl.BLOCK_TYPE.BLOCKER)
                {
                    cur.AnimationBlocker(this.blockerMission.GetBlockerIcon(cur.BlockNum), isClearBlockerGame);
                }
                else
                {
                    cur.AnimationCombination(this.blockerMission.GetBlockerIcon(cur.BlockNum), () =>
                    {
                        this.State = STATE.POP;
                    });
                }

                if ( isClearBlockerGame )
                {
                    this.UpdateBlockerUI( cur );
                }
            }
            else
            {
                // Other blocks pop in the style of the firing item. Once the schedule passes 1.5
                // seconds, the star animation receives a true flag and UFO lightning is no longer
                // drawn.
                if ( blockItem == BlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL ||
                     blockItem == BlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW )
                {
                    cur.AnimationShootingStar( false, false, this.accumulationAnimationTime > 1.5f );
                }
                else if ( blockItem == BlockControl.BLOCK_ITEM.UFO )
                {
                    var fromPos = bc.transform.position;
                    fromPos.x += -AccessOption.CELL_SCALE * 0.4f;
                    fromPos.y += AccessOption.CELL_SCALE * 0.8f;
                    fromPos.z += -5f;
                    var toPos = cur.transform.position;
                    toPos.y += AccessOption.CELL_SCALE * 0.5f;
                    toPos.z += -5f;
                    if ( accumulationAnimationTime < 1.5f )
                    {
                        var go = BMPool.GetItem( "Lightning", null );
                        go.GetComponent< Lightning >().EmitLightning( toPos, fromPos, 0.2f );
                        BMSoundHelper.Play( "ufo_sfx" );
                    }

                    cur.Crash( this.itemMode, isLayeredBlock );
                }
                else if ( blockItem == BlockControl.BLOCK_ITEM.BIGBANG )
                {
                    cur.AnimationItem();
                }
                else
                {
                    cur.Crash( this.itemMode, isLayeredBlock );
                }
            }

            // x.5초 누적 체크
            var wait = accumulationAnimationTime - this.waitTime;
            // The schedule advances once per animateBlockCountAtOnce blocks. With a bigbang's 9
            // and 0.03 seconds, i = 0 adds 0.03 and i = 1 to 8 add nothing, so nine blocks share
            // one step. The coroutine sleeps when real time is behind the schedule and the
            // schedule is under 1.5 seconds; otherwise it yields a frame on every fifth block.
            if ( i % animateBlockCountAtOnce == 0 )
            {
                accumulationAnimationTime += animateTime;
            }

            if ( wait > 0 && accumulationAnimationTime < 1.5f )
            {
                yield return new WaitForSeconds( wait );
            }
            else if ( i % 5 == 0 )
            {
                yield return null;
            }

            i++;
        }
        
        // Leaves the running list before the check below, so only the last chain to finish sees it
        // empty.
        items.Remove( bc );
        
        // The final score label gets i, the number of blocks this chain animated, and the origin
        // block for placement.
        parm[0] = i;
        parm[1] = bc;
        Scene.SendMessage<PlaySceneHandler>("ShowScoreLabelFinal", parm);

        if ( items.Count == 0 )
        {
            // Last chain: one more pacing step is waited out before the board is released.
            this.isAnimationShiningCube = false;
            var wait = accumulationAnimationTime - this.waitTime;
            accumulationAnimationTime += animateTime;
            if ( wait > 0 && accumulationAnimationTime < 1.5f )
            {
                yield return new WaitForSeconds( wait );
            }

            State = STATE.POP;

            if (onCompletePopAnimation != null) onCompletePopAnimation(this.blockCount);
            
            isAnimateItem = false;
            // The score uses blockCount, which every chain of this tap raised, squared and times
            // 5.
            ComputeScore( this.blockCount );
            Scene.Unlock();
        }
    }

    /// <summary>
    /// Handles a tap on a normal block, or on a blocker that the tool or its colour allows. With no
    /// tool, one-touch mode crushes the group at once; otherwise the first tap selects and a second
    /// tap on the same group crushes. Tools act on the touched block's 3 by 3 area, or on the block
    /// alone for PAINT.
    /// </summary>
    public void ActionTouchedBlock( BlockControl bc )
    {
        Debugger.Assert( bc != null );
        
        CrushBlockSet< BlockControl > retSet;
        var isOneTouchMode = DataContainer< Data.Root >.Data.gameData.record.enableOneTouch;
        var isClearLayeredBlockGame = this.episodePackage != null && this.episodePackage.isClearLayeredBlockGame;
        
        switch ( this.itemMode )
        {
            case ITEM_MODE.NONE:
            {
                // One-touch mode: the group is found and registered in prevCrushSet before any
                // check, so a second tap on a group that is still popping is recognised.
                if ( isOneTouchMode )
                {
                    var matchedBlocks = this.GetMatchedBlocks(bc);
                    retSet = (CrushBlockSet< BlockControl >) matchedBlocks[ 0 ];
                    
                    var retSetCount = retSet.Count;
                    if ( prevCrushSet == null )
                    {
                        prevCrushSet = retSet;
                    }
                    else
                    {
                        // If the group's first block is already being crushed, the tap is ignored;
                        // otherwise the group's new blocks join the guard set.
                        if ( retSetCount > 0 && prevCrushSet.Contains( retSet[ 0 ] ) )
                        {
                            Debug.LogError( "isDubbleTouched" );
                            return;
                        }

                        for ( int i = 0, count = retSet.Count; i < count; i++ )
                        {
                            if ( !prevCrushSet.Contains( retSet[ i ] ) )
                            {
                                prevCrushSet.Add( retSet[ i ] );
                            }
                        }
                    }
                    
                    var layeredBlocks           = (CrushBlockSet< LayeredBlockControl >)matchedBlocks[ 1 ];
                    var layeredBlockRetSetCount = layeredBlocks.Count;
                    
                    // Groups smaller than MinCrushBlockCount turn grey and leave the guard set.
                    // With a minimum of 3, a pair is rejected.
                    if ( retSetCount > 0 && retSetCount < MinCrushBlockCount )
                    {
                        BMSoundHelper.Play("non_match", false);
                        for ( int i = 0; i < retSetCount; i++ )
                        {
                            retSet[ i ].SetGraySprite();
                            if ( prevCrushSet.Contains( retSet[ i ] ) )
                            {
                                prevCrushSet.Remove( retSet[ i ] );
                            }
                        }

                        return;
                    }
                    // No free block but some caged ones means the tapped block sits in a cage. It
                    // and the cage shake, and no move is spent.
                    if ( retSetCount == 0 && layeredBlockRetSetCount > 0 )
                    {
                        BMSoundHelper.Play("non_match", false);
                        for ( int i = 0; i < layeredBlockRetSetCount; i++ )
                        {
                            var blockControl = BlockControl.Get( layeredBlocks[ i ].X, layeredBlocks[ i ].Y );
                            blockControl.AnimationNotMove( true );
                            layeredBlocks[ i ].AnimationNotMove();
                        }

                        return;
                    }

                    // Caged blocks of the group's colour next to the group take a hit and count
                    // toward layered goals.
                    for ( int i = 0; i < layeredBlockRetSetCount; i++ )
                    {
                        layeredBlocks[ i ].Crush( this.blockerMission.GetBlockerIcon(-layeredBlocks[i].BlockNum) );
                        
                        if ( isClearLayeredBlockGame )
                        {
                            this.UpdateBlockerUI( layeredBlocks[ i ] );
                        }
                    }
                    
                    // The crushing list is copied from the set, and its blocks are selected and
                    // bounced before the crush coroutine starts.
                    var crushingTargets = retSet.ToList();
                    this.StateElpSec = 0f;
                    foreach ( var crushingTarget in crushingTargets )
                    {
                        crushingTarget.Select( true );
                        crushingTarget.Bounce();
                    }

                    // In episodes, clear-neighbour blockers next to the group take a hit and may
                    // count toward the mission.
                    if ( this.playMode == PlaySceneHandler.PLAY_MODE.EPISODE )
                    {
                        var neighborBlockers = this.GetNeighborBlocker( retSet );
                        var isClearBlockerGame = this.episodePackage.isClearBlockerGame;
                            
                        foreach ( var blocker in neighborBlockers )
                        {
                            blocker.AnimationBlocker(this.blockerMission.GetBlockerIcon(blocker.BlockNum), isClearBlockerGame);

                            if ( isClearBlockerGame )
                            {
                                this.UpdateBlockerUI( blocker );
                            }
                        }
                    }

                    // RefreshBlocker runs once per accepted tap, before scoring.
                    this.RefreshBlocker();

                    // The score is the group size squared times 5: 4 blocks give 80, and 10 give
                    // 500.
                    ComputeScore( retSet.Count );
                    
                    // Puzzle mode counts taps upward. Blocker and layered episodes spend a move
                    // and count it as used only while moves remain; score episodes just count it.
                    if ( this.playMode == PlaySceneHandler.PLAY_MODE.PUZZLE )
                    {
                        TouchCnt++;
                        UsedTouchCnt++;
                    }
                    else if ( this.playMode == PlaySceneHandler.PLAY_MODE.EPISODE )
                    {
                        if ( this.episodePackage.isClearBlockerGame || this.episodePackage.isClearLayeredBlockGame )
                        {
                            if ( TouchCnt > 0 )
                            {
                                UsedTouchCnt++;
                            }
                            TouchCnt = Mathf.Max( TouchCnt - 1, 0 );
                        }
                        else
                        {
                            UsedTouchCnt++;
                        }
                    }

                    if ( retSet.Count > 0 )
                    {
                        clearInfo.Update( this.totalScore, (BlockControl.BLOCK_COLOR)retSet[ 0 ].ColorType, retSet.Count );
                    }
                    else
                    {
                        clearInfo.Update( this.totalScore, BlockControl.BLOCK_COLOR.NONE, 0 );
                    }
                    // remainBlockCount is lowered by the group size.
                    remainBlockCount -= retSet.Count;

                    if ( onTouchedBlock != null ) onTouchedBlock( retSetCount );

                    // In episodes with items, groups of 5 or more merge into a new block at the
                    // tapped cell. Other groups pop outward in waves from their first block.
                    if ( this.playMode == PlaySceneHandler.PLAY_MODE.EPISODE && this.episodePackage.itemLevel > 0 &&
                         retSet.Count >= 5 )
                    {
                        StartCoroutine( CoMergeBlock( crushingTargets, BLOCK_CRUSH_SPEED, bc, onCompletePopAnimation ) );
                    }
                    else
                    {
                        StartCoroutine( CoCrushBlockSpread( crushingTargets, BLOCK_CRUSH_SPEED, bc, onCompletePopAnimation ) );
                    }

                    // The move count changed, so blocker and layered episodes ask the scene to
                    // refresh its warning.
                    if ( this.touchLimit > 0 && this.State != STATE.NONE && this.playMode == PlaySceneHandler.PLAY_MODE.EPISODE )
                    {
                        if ( this.episodePackage.isClearBlockerGame || this.episodePackage.isClearLayeredBlockGame )
                        {
                            Scene.SendMessage< PlaySceneHandler >( "EpisodeShowWarning" );
                        }
                    }
                }
                else
                {
                    if ( touchedSet == null )
                    {
                        // touchedSet null 상태일때 터치
                        var matchedBlocks = this.GetMatchedBlocks( bc );
                        touchedSet = (CrushBlockSet< BlockControl >) matchedBlocks[ 0 ];
                        var layeredBlocks = (CrushBlockSet< LayeredBlockControl >) matchedBlocks[ 1 ];

                        var retSetCount = touchedSet.Count;
                        var layeredBlockRetSetCount = layeredBlocks.Count;
                        
                        // A first tap on a group that is too small greys it and leaves nothing
                        // selected.
                        if ( retSetCount > 0 && retSetCount < MinCrushBlockCount )
                        {
                            BMSoundHelper.Play("non_match", false);
                            foreach ( var block in touchedSet )
                            {
                                block.Select( false );
                                block.SetGraySprite();
                            }

                            touchedSet = null;
                        }
                        else
                        {
                            // A tap on a caged block shakes it and its cage and leaves nothing
                            // selected.
                            if ( retSetCount == 0 && layeredBlockRetSetCount > 0 )
                            {
                                BMSoundHelper.Play("non_match", false);
                                for ( int i = 0; i < layeredBlockRetSetCount; i++ )
                                {
                                    var blockControl = BlockControl.Get( layeredBlocks[ i ].X, layeredBlocks[ i ].Y );
                                    blockControl.Select( false );
                                    blockControl.AnimationNotMove( true );
                                    layeredBlocks[ i ].AnimationNotMove();
                                }

                                touchedSet = null;
                                return;
                            }

                            // A valid first tap only selects and bounces the group; no move is
                            // spent and nothing is scored yet.
                            BMSoundHelper.Play("pop", false);
                            
                            this.StateElpSec = 0f;
                            
                            if ( onTouchedBlock != null ) onTouchedBlock( retSetCount );
                            
                            foreach ( var block in touchedSet )
                            {
                                block.Select( true );
                                block.Bounce();
                            }
                        }
                    }
                    else
                    {
                        // Second tap: the new group is checked the same way, and a group that is
                        // too small also clears the previous selection.
                        var matchedBlocks = this.GetMatchedBlocks( bc );
                        retSet = (CrushBlockSet< BlockControl >) matchedBlocks[ 0 ];
                        var layeredBlocks = (CrushBlockSet< LayeredBlockControl >) matchedBlocks[ 1 ];
                        
                        var afterCnt    = retSet.Count;
                        var layeredBlockRetSetCount = layeredBlocks.Count;
                        
                        if ( afterCnt > 0 && afterCnt < MinCrushBlockCount )
                        {
                            BMSoundHelper.Play("non_match", false);
                            foreach ( var block in touchedSet )
                            {
                                block.Select( false );
                            }

                            foreach ( var block in retSet )
                            {
                                block.Select( false );
                                block.SetGraySprite();
                            }

                            touchedSet = null;
                            return;
                        }
                        if ( afterCnt == 0 && layeredBlockRetSetCount > 0 )
                        {
                            BMSoundHelper.Play("non_match", false);
                            for ( int i = 0; i < layeredBlockRetSetCount; i++ )
                            {
                                var blockControl = BlockControl.Get( layeredBlocks[ i ].X, layeredBlocks[ i ].Y );
                                blockControl.AnimationNotMove( true );
                                layeredBlocks[ i ].AnimationNotMove();
                            }

                            return;
                        }
                        
                        // Equal size, cells and colours mean the same group was tapped twice, so
                        // it is crushed. crushSets is that group sorted by descending Y and then
                        // ascending X, and the crush spreads from its first entry.
                        var crushSets = CompareCrushBlockSet( touchedSet, retSet );
                        if ( crushSets != null )
                        {
                            // The guard set is updated only here, once the crush is certain.
                            if ( prevCrushSet == null )
                            {
                                prevCrushSet = retSet;
                            }
                            else
                            {
                                if ( retSet.Count > 0 && prevCrushSet.Contains( retSet[ 0 ] ) )
                                {
                                    Debug.LogError( "isDubbleTouched" );
                                    return;
                                }

                                for ( int i = 0, count = retSet.Count; i < count; i++ )
                                {
                                    if ( !prevCrushSet.Contains( retSet[ i ] ) )
                                    {
                                        prevCrushSet.Add( retSet[ i ] );
                                    }
                                }
                            }
                            
                            foreach ( var block in crushSets )
                            {
                                block.Bounce();
                            }

                            for ( int i = 0; i < layeredBlockRetSetCount; i++ )
                            {
                                layeredBlocks[ i ].Crush( this.blockerMission.GetBlockerIcon(-layeredBlocks[i].BlockNum) );

                                if ( isClearLayeredBlockGame )
                                {
                                    this.UpdateBlockerUI( layeredBlocks[ i ] );
                                }
                            }

                            if ( this.playMode == PlaySceneHandler.PLAY_MODE.EPISODE )
                            {
                                var neighborBlockers = this.GetNeighborBlocker( retSet );
                                var isClearBlockerGame = this.episodePackage.isClearBlockerGame;
                                
                                foreach ( var blocker in neighborBlockers )
                                {
                                    blocker.AnimationBlocker( this.blockerMission.GetBlockerIcon(blocker.BlockNum), isClearBlockerGame );

                                    if ( isClearBlockerGame )
                                    {
                                        this.UpdateBlockerUI( blocker );
                                    }
                                }
                            }

                            touchedSet = null;

                            RefreshBlocker();
                            
                            // Scoring, move counting and the merge-or-spread choice are the same
                            // as in one-touch mode.
                            ComputeScore( crushSets.Count );
                            if ( this.playMode == PlaySceneHandler.PLAY_MODE.PUZZLE )
                            {
                                TouchCnt++;
                                UsedTouchCnt++;
                            }
                            else if ( this.playMode == PlaySceneHandler.PLAY_MODE.EPISODE )
                            {
                                if ( this.episodePackage.isClearBlockerGame || this.episodePackage.isClearLayeredBlockGame )
                                {
                                    if ( TouchCnt > 0 )
                                    {
                                        UsedTouchCnt++;
                                    }
                                    TouchCnt = Mathf.Max( TouchCnt - 1, 0 );
                                }
                                else
                                {
                                    UsedTouchCnt++;
                                }
                            }

                            if ( retSet.Count > 0 )
                            {
                                clearInfo.Update( this.totalScore, (BlockControl.BLOCK_COLOR)retSet[ 0 ].ColorType, retSet.Count );
                            }
                            else
                            {
                                clearInfo.Update( this.totalScore, BlockControl.BLOCK_COLOR.NONE, 0 );
                            }
                            remainBlockCount -= retSet.Count;

                            if ( onTouchedBlock != null ) onTouchedBlock( afterCnt );

                            if ( this.playMode == PlaySceneHandler.PLAY_MODE.EPISODE && this.episodePackage.itemLevel > 0 &&
                                 retSet.Count >= 5 )
                            {
                                StartCoroutine( CoMergeBlock( crushSets, BLOCK_CRUSH_SPEED, bc, onCompletePopAnimation ) );
                            }
                            else
                            {
                                StartCoroutine( CoCrushBlockSpread( crushSets, BLOCK_CRUSH_SPEED, bc, onCompletePopAnimation ) );
                            }
                            
                            this.StateElpSec = 0f;


                            if ( touchLimit > 0 && this.State != STATE.NONE && this.playMode == PlaySceneHandler.PLAY_MODE.EPISODE )
                            {
                                if ( this.episodePackage.isClearBlockerGame || this.episodePackage.isClearLayeredBlockGame )
                                {
                                    Scene.SendMessage< PlaySceneHandler >( "EpisodeShowWarning" );
                                }
                            }
                        }
                        else
                        {
                            // A different group moves the selection there and counts as a new
                            // first tap.
                            BMSoundHelper.Play("pop", false);
                            foreach ( var block in touchedSet )
                            {
                                block.Select( false );
                            }

                            foreach ( var block in retSet )
                            {
                                block.Select( true );
                                block.Bounce();
                            }

                            touchedSet = retSet;

                            this.StateElpSec = 0f;
                            
                            if ( onTouchedBlock != null ) onTouchedBlock( afterCnt );
                        }
                    }
                }
            }
                break;

            case ITEM_MODE.ICE_HAMMER :
            {
                if ( !isOneTouchMode )
                {
                    // 이전에 첫번째 터치로 선택한 블록들만 선택 해제
                    if ( touchedSet != null )
                    {
                        foreach ( var t in touchedSet )
                        {
                            t.Select( false );
                        }
                    }
                }

                // The hammer crushes up to 9 blocks, the touched one and those around it, whatever
                // their type.
                retSet = this.GetNeighboringBlocks( bc, 1 );

                StartCoroutine( CoCrushIceHammer( retSet ) );

                this.StateElpSec = 0f;
                this.remainBlockCount -= retSet.Count;
                break;
            }
            case ITEM_MODE.MAGIC_STICK :
            {
                if ( !isOneTouchMode )
                {
                    // 이전에 첫번째 터치로 선택한 블록들만 선택 해제
                    if ( touchedSet != null )
                    {
                        foreach ( var t in touchedSet )
                        {
                            t.Select( false );
                        }
                    }
                }

                // The magic stick gives the whole 3 by 3 area one random colour.
                retSet = this.GetNeighboringBlocks( bc, 1 );
                var color = UnityEngine.Random.Range( 1, System.Enum.GetNames( typeof(BlockControl.BLOCK_COLOR) ).Length );
                StartCoroutine( CoEffectMagicStick( retSet, color, bc ) );

                this.StateElpSec = 0f;
                break;
            }
            case ITEM_MODE.PAINT:
            {
                if ( !isOneTouchMode )
                {
                    // 이전에 첫번째 터치로 선택한 블록들만 선택 해제
                    if ( touchedSet != null )
                    {
                        foreach ( var t in touchedSet )
                        {
                            t.Select( false );
                        }
                    }
                }

                // Paint changes a single block to the colour picked in PaintPopup, which opens at
                // the block's screen position. Blockers are left as they are.
                if ( bc.BlockType == BlockControl.BLOCK_TYPE.BLOCKER )
                {
                    // 블로커는 색 바꾸기 불가
                }
                else
                {
                    var cam = Scene.SceneCamera;
                    Vector3 toPopupMenuPos = Vector3.zero;

                    if ( cam != null )
                    {
                        toPopupMenuPos = cam.WorldToScreenPoint( bc.gameObject.transform.position );
                    }

                    Scene.ShowPopup( "PaintPopup", toPopupMenuPos, result =>
                    {
                        var choiceColor = (int)result;

                        // A choice of 0, or the block's current colour, cancels. Otherwise the
                        // item use is reported and item hints refresh after 1.2 seconds.
                        if ( choiceColor != 0 && choiceColor != bc.ColorType )
                        {
                            BMSoundHelper.Play("item_magic", false);
                            bc.ChangeColor( choiceColor, ITEM_MODE.PAINT );

                            Scene.SendMessage< PlaySceneHandler >( "OnCompleteItemUse", this.itemMode );
                            
                            Invoke( "SetBlockState", 1.2f );
                        }
                        else
                        {
                            Scene.SendMessage< PlaySceneHandler >( "OnCancleItemUse", this.itemMode );
                        }
                    } );
                }
                break;
            }
        }
    }

    /// <summary>
    /// Handles a tap on an item. A caged item only shakes, and two-tap mode needs the same group
    /// tapped twice. Then the scene is locked, pacing is reset and blocker lives tick. Either the
    /// whole item group merges and fires its combined effect, or a lone item fires its own area.
    /// The lock is released by the last chain in CoActionTouchedBlockItem.
    /// </summary>
    public void ActionTouchedBlockItem( BlockControl bc )
    {
        Debugger.Assert( bc != null );

        var lbc = LayeredBlockControl.Get( bc.X, bc.Y );
        if ( lbc != null && lbc.BlockType == LayeredBlockControl.BLOCK_TYPE.CAGE )
        {
            BMSoundHelper.Play("non_match", false);
            bc.AnimationNotMove( true );
            lbc.AnimationNotMove();
            return;
        }

        // For an item, GetMatchedBlocks gathers the connected items of any kind.
        var matchedBlocks = GetMatchedBlocks( bc );
        var retSet = ( CrushBlockSet< BlockControl > )matchedBlocks[0];

        var animatedBlockCountAtOnce = 1;
        var isOneTouchMode = DataContainer< Data.Root >.Data.gameData.record.enableOneTouch;

        if ( !isOneTouchMode )
        {
            if ( touchedSet == null )
            {
                touchedSet = retSet;
                foreach ( var t in touchedSet )
                {
                    t.Select( true );
                }

                return;
            }

            if ( CompareCrushBlockSet( touchedSet, retSet ) == null )
            {
                foreach ( var t in touchedSet )
                {
                    t.Select( false );
                }

                foreach ( var t in retSet )
                {
                    t.Select( true );
                }

                touchedSet = retSet;
                return;
            }

            touchedSet = null;
        }

        Scene.Lock();

        var items          = new System.Collections.Generic.List< BlockControl >();
        var visited        = new System.Collections.Generic.List< BlockControl >();
        
        this.isAnimationShiningCube = true;
        this.isAnimateItem = true;
        this.waitTime = 0;
        this.accumulationAnimationTime = 0f;
		this.blockCount = 0;
		
        // 블로커 터치 시점에 처리
        RefreshBlocker();

        // Layered covers under the item group are hit at the tap.
        if ( retSet.Count > 1 )
        {
            this.CrushLayeredBlock( retSet.ToList() );
            var aItemCount = new int[3];
            var outRetSet = this.GetMatchedBlocksByItems( ref aItemCount, retSet.ToList(), ref bc );
            StartCoroutine( CoMergeBlockItem( retSet.ToList(), bc ) );
            StartCoroutine( CoActionTouchedBlockItems( aItemCount, outRetSet, bc, items, visited ) );
        }
        else
        {
            var outRetSet = this.GetMatchedBlocksByItem( bc, ref animatedBlockCountAtOnce );
            if ( outRetSet.Count > 0 )
            {
                StartCoroutine( CoActionTouchedBlockItem( outRetSet, bc, items, visited, animatedBlockCountAtOnce, bc.BlockItem, false ) );
            }
        }

        // Move counting matches a normal tap, except that an item tap in puzzle mode is not
        // counted here.
        if (playMode == PlaySceneHandler.PLAY_MODE.EPISODE)
        {
            if ( this.episodePackage.isClearBlockerGame || this.episodePackage.isClearLayeredBlockGame )
            {
                if ( TouchCnt > 0 )
                {
                    UsedTouchCnt++;
                }
                TouchCnt = Mathf.Max( TouchCnt - 1, 0 );
            }
            else
            {
                UsedTouchCnt++;
            }
        }
        if(onTouchedBlock != null) onTouchedBlock(blockCount);
    }

    /// <summary>
    /// Handles a tap on a combination block. The connected group with the same combination and life
    /// must reach MinCrushBlockCount, and two-tap mode needs a repeat tap. The group then merges
    /// into the tapped block, with the scene locked until the merge callback sets POP and unlocks
    /// it.
    /// </summary>
    public void ActionTouchedBlockCombination(BlockControl bc)
    {
        Debugger.Assert( bc != null );

        var matchedBlocks = GetMatchedBlocks( bc );
        var retSet = ( CrushBlockSet< BlockControl > )matchedBlocks[0];
        var layeredBlocks = (CrushBlockSet< LayeredBlockControl >)matchedBlocks[ 1 ];
        var retSetCount = retSet.Count;
        var layeredBlockRetSetCount = layeredBlocks.Count;
        
        if ( retSetCount > 0 && retSetCount < MinCrushBlockCount )
        {
            BMSoundHelper.Play("non_match", false);
            for ( int i = 0; i < retSetCount; i++ )
            {
                retSet[ i ].AnimationNotMove( true );
            }

            return;
        }
        if ( retSetCount == 0 && layeredBlockRetSetCount > 0 )
        {
            BMSoundHelper.Play("non_match", false);
            for ( int i = 0; i < layeredBlockRetSetCount; i++ )
            {
                var blockControl = BlockControl.Get( layeredBlocks[ i ].X, layeredBlocks[ i ].Y );
                blockControl.AnimationNotMove( true );
                layeredBlocks[ i ].AnimationNotMove();
            }

            return;
        }

        var isOneTouchMode = DataContainer< Data.Root >.Data.gameData.record.enableOneTouch;
        if ( !isOneTouchMode )
        {
            if ( touchedSet == null )
            {
                touchedSet = retSet;
                foreach ( var t in touchedSet )
                {
                    t.Select( true );
                }

                return;
            }

            if ( CompareCrushBlockSet( touchedSet, retSet ) == null )
            {
                foreach ( var t in touchedSet )
                {
                    t.Select( false );
                }

                foreach ( var t in retSet )
                {
                    t.Select( true );
                }

                touchedSet = retSet;
                return;
            }

            touchedSet = null;
        }

        Scene.Lock();

        this.blockCount = 0;
        
        // 블로커 터치 시점에 처리
        RefreshBlocker();
        
        StartCoroutine( this.CoMergeCombination( retSet.ToList(), bc, () =>
        {
            this.State = STATE.POP;
            Scene.Unlock();
        } ) );

        if ( playMode == PlaySceneHandler.PLAY_MODE.EPISODE )
        {
            if ( this.episodePackage.isClearBlockerGame || this.episodePackage.isClearLayeredBlockGame )
            {
                if ( TouchCnt > 0 )
                {
                    UsedTouchCnt++;
                }
                TouchCnt = Mathf.Max( TouchCnt - 1, 0 );
            }
            else
            {
                UsedTouchCnt++;
            }
        }
        if ( onTouchedBlock != null ) onTouchedBlock( blockCount );
    }

    /// <summary>
    /// Hits the layered cover under each listed block.
    /// </summary>
    private void CrushLayeredBlock( List< BlockControl > crushList )
    {
        var isClearLayeredBlockGame = this.episodePackage != null && this.episodePackage.isClearLayeredBlockGame;
        for ( int i = 0, count = crushList.Count; i < count; i++ )
        {
            var lbc = LayeredBlockControl.Get(crushList[i].X, crushList[i].Y);
            if ( lbc != null )
            {
                lbc.Crush(this.blockerMission.GetBlockerIcon(-lbc.BlockNum));

                if ( isClearLayeredBlockGame )
                {
                    this.UpdateBlockerUI( lbc );
                }
            }
        }
    }

    /// <summary>
    /// Collects coins from penguins on the bottom row (y = 0), staggered by 0.3 seconds: the first
    /// at once, the second after 0.3, the third after 0.6.
    /// </summary>
    public void GetCoinForPenguinEpisode()
    {
        var x = 0;
        var index = 0;
        for ( ; x < AccessOption.CELL_X; x++ )
        {
            var bc = BlockControl.Get(x, 0);
            if ( bc != null && bc.BlockType == BlockControl.BLOCK_TYPE.PENGUIN )
            {
                StartCoroutine( this.CoGetCoinForPenguinEpisode( bc, index++ ) );
            }
        }
    }

    /// <summary>
    /// Each coin is reported to the scene with its amount and position; POP then requests a settle
    /// pass.
    /// </summary>
    private IEnumerator CoGetCoinForPenguinEpisode( BlockControl bc, int index )
    {
        yield return new WaitForSeconds( index * 0.3f );
        bc.GetCoin();
        var parm = new object[2];
        parm[ 0 ] = bc.Coin;
        parm[ 1 ] = bc.transform.position;

        Scene.SendMessage< PlaySceneHandler >( "OnGetCoin", parm );
        yield return new WaitForSeconds( BLOCK_CRUSH_SPEED );

        State = STATE.POP;
    }

    /// <summary>
    /// Flood-fills from bc with a stack and returns [blocks, cages]. A block under a cage goes into
    /// the second set and is not expanded, so a tapped caged block gives an empty first set.
    /// Penguins and clear-neighbour blockers return two empty sets. Neighbours are tested by
    /// AddMatchedBlock against bc's type and colour, so the match rule stays the same as the fill
    /// spreads.
    /// </summary>
    public object[] GetMatchedBlocks( BlockControl bc )
    {
        Debugger.Assert( bc != null );

        var ret = new object[ 2 ];
        var retSet = new CrushBlockSet< BlockControl >();
        var retSetLayeredBlock = new CrushBlockSet< LayeredBlockControl >();
        var stack = new Stack< BlockControl >();
        stack.Push( bc );

        // 펭귄블록은 터트리지 않는다.
        if ( bc.BlockType == BlockControl.BLOCK_TYPE.PENGUIN || bc.IsClearNeighbor )
        {
            ret[ 0 ] = retSet;
            ret[ 1 ] = retSetLayeredBlock;
            return ret;
        }

        while ( stack.Count > 0 )
        {
            var cur = stack.Pop();
            var layeredBlockControl = LayeredBlockControl.Get( cur.X, cur.Y );
            if ( layeredBlockControl != null && layeredBlockControl.BlockType == LayeredBlockControl.BLOCK_TYPE.CAGE )
            {
                if ( !retSetLayeredBlock.Contains( layeredBlockControl ) )
                {
                    retSetLayeredBlock.Add( layeredBlockControl );
                }

                continue;
            }
            
            // A block reached along two paths is added once.
            if ( retSet.Contains( cur ) == true )
            {
                continue;
            }
            
            retSet.Add( cur );

            for ( int i = -1; i <= 1; i += 2 )
            {
                AddMatchedBlock( bc, ref stack, ref retSetLayeredBlock, cur.X + i, cur.Y );
                AddMatchedBlock( bc, ref stack, ref retSetLayeredBlock, cur.X, cur.Y + i );
            }
        }

        ret[ 0 ] = retSet;
        ret[ 1 ] = retSetLayeredBlock;
        return ret;
    }

    /// <summary>
    /// Pushes the block at (x, y) when it matches the start block bc. From an item, any item
    /// matches. Otherwise, when bc has a colour, a same-coloured non-item that is not a
    /// clear-neighbour blocker matches. Otherwise, from a combination, the same combination with
    /// the same life matches. A matching neighbour under a cage is put in the cage set instead of
    /// the stack.
    /// </summary>
    public void AddMatchedBlock( BlockControl bc, ref Stack< BlockControl > stack,
            ref CrushBlockSet< LayeredBlockControl > layeredBlocks, int x, int y )
    {
        LayeredBlockControl layeredBlockControl = null;

        var newBlockControl     = BlockControl.Get( x, y );
        var blockColorType      = bc.ColorType;

        if ( newBlockControl != null && bc.BlockType == BlockControl.BLOCK_TYPE.ITEM )
        {
            if ( newBlockControl.BlockType == BlockControl.BLOCK_TYPE.ITEM )
            {
                stack.Push( newBlockControl );
            }
        }

        // 일반블록은 클릭한 블록과 컬러가 같은것만 검색한다.
        else if ( newBlockControl != null && newBlockControl.BlockType != BlockControl.BLOCK_TYPE.ITEM &&
                !newBlockControl.IsClearNeighbor && blockColorType > 0 && newBlockControl.ColorType == blockColorType )
        {
            layeredBlockControl = LayeredBlockControl.Get( x, y );
            if ( layeredBlockControl != null && layeredBlockControl.BlockType == LayeredBlockControl.BLOCK_TYPE.CAGE )
            {
                if (!layeredBlocks.Contains(layeredBlockControl))
                {
                    layeredBlocks.Add(layeredBlockControl);
                } 
            }
            else
            {
                stack.Push( newBlockControl );
            }
        }
        else if ( newBlockControl != null && bc.BlockType == BlockControl.BLOCK_TYPE.COMBINATION &&
            newBlockControl.BlockType == bc.BlockType && bc.BlockCombination == newBlockControl.BlockCombination && bc.Life == newBlockControl.Life )
        {
            layeredBlockControl = LayeredBlockControl.Get( x, y );
            if ( layeredBlockControl != null && layeredBlockControl.BlockType == LayeredBlockControl.BLOCK_TYPE.CAGE )
            {
                if (!layeredBlocks.Contains(layeredBlockControl))
                {
                    layeredBlocks.Add(layeredBlockControl);
                } 
            }
            else
            {
                stack.Push(newBlockControl);
            }
        }
    }

    /// <summary>
    /// Returns blockers that clear when a neighbour pops and sit directly left, right, above or
    /// below a crushed block, if they are colourless or of that block's colour.
    /// </summary>
    public CrushBlockSet< BlockControl > GetNeighborBlocker( CrushBlockSet< BlockControl > crushSet )
    {
        Debugger.Assert( crushSet.Count != 0 );

        var retSet = new CrushBlockSet< BlockControl >();

        for ( int i = 0, count = crushSet.Count; i < count; i++ )
        {
            var bc = crushSet[ i ];

            for ( int j = -1; j <= 1; j += 2 )
            {
                BlockControl blockerBc = BlockControl.Get( bc.X + j, bc.Y );

                if ( blockerBc != null && blockerBc.BlockType == BlockControl.BLOCK_TYPE.BLOCKER
                        && blockerBc.IsClearNeighbor )
                {
                    if ( blockerBc.ColorType == 0 || blockerBc.ColorType == bc.ColorType )
                    {
                        retSet.Add( blockerBc );
                    }
                }

                blockerBc = BlockControl.Get( bc.X, bc.Y + j );
                if ( blockerBc != null && blockerBc.BlockType == BlockControl.BLOCK_TYPE.BLOCKER
                        && blockerBc.IsClearNeighbor )
                {
                    if ( blockerBc.ColorType == 0 || blockerBc.ColorType == bc.ColorType )
                    {
                        retSet.Add( blockerBc );
                    }
                }
            }
        }

        return retSet;
    }

    /// <summary>
    /// Returns blocks in the square of side 2 * distance + 1 around bc, bc included: distance 1
    /// gives up to 9 blocks and distance 3 up to 49.
    /// </summary>
    public CrushBlockSet< BlockControl > GetNeighboringBlocks( BlockControl bc, int distance )
    {
        Debugger.Assert( bc != null );

        var retSet = new CrushBlockSet< BlockControl >();
        for ( int x = -distance; x <= distance; x++ )
        {
            for ( int y = -distance; y <= distance; y++ )
            {
                BlockControl blockControl = BlockControl.Get( bc.X + x, bc.Y + y );

                if ( blockControl != null )
                {
                    retSet.Add( blockControl );
                }
            }
        }

        return retSet;
    }

    /// <summary>
    /// The up to four orthogonal neighbours of bc.
    /// </summary>
    private CrushBlockSet< BlockControl > GetUpDownLeftAndRight( BlockControl bc )
    {
        Debugger.Assert( bc != null );

        var retSet = new CrushBlockSet< BlockControl >();
        for ( int i = -1; i <= 1; i += 2 )
        {
            BlockControl blockControl = BlockControl.Get( bc.X + i, bc.Y );

            if ( blockControl != null )
            {
                retSet.Add( blockControl );
            }

            blockControl = BlockControl.Get( bc.X, bc.Y + i );
            if ( blockControl != null )
            {
                retSet.Add( blockControl );
            }
        }

        return retSet;
    }

    /// <summary>
    /// Returns bc followed by its column (isCol) or its row, scanned outward in both directions as
    /// far as the farther edge. At bc.Y = 2 with 10 rows, the scan takes 8 steps: y = 3 to 10
    /// upward and 1 to -6 downward, keeping cells for which Get returns a block.
    /// </summary>
    private List< BlockControl > GetBlocksByShootingstarItem( BlockControl bc, bool isCol )
    {
        var retSet = new List< BlockControl >();
        retSet.Add( bc );

        if ( isCol )
        {
            var maxDistance = Mathf.Max( bc.Y, AccessOption.CELL_Y - bc.Y );
            BlockControl blockControlBottom = null;
            BlockControl blockControlTop = null;

            for ( int i = 1; i <= maxDistance; i++ )
            {
                blockControlTop = BlockControl.Get( bc.X, bc.Y + i );
                blockControlBottom = BlockControl.Get( bc.X, bc.Y - i );
                if ( blockControlTop != null )
                {
                    retSet.Add( blockControlTop );
                }

                if ( blockControlBottom != null )
                {
                    retSet.Add( blockControlBottom );
                }
            }
        }
        else
        {
            var maxDistance = Mathf.Max( bc.X, AccessOption.CELL_X - bc.X );

            BlockControl blockControlRight = null;
            BlockControl blockControlLeft = null;

            for ( int i = 1; i <= maxDistance; i++ )
            {
                blockControlRight = BlockControl.Get( bc.X + i, bc.Y );
                blockControlLeft = BlockControl.Get( bc.X - i, bc.Y );
                if ( blockControlRight != null )
                {
                    retSet.Add( blockControlRight );
                }

                if ( blockControlLeft != null )
                {
                    retSet.Add( blockControlLeft );
                }
            }
        }

        return retSet;
    }
    
    /// <summary>
    /// Returns bc followed by its full row and column, scanned out to the largest of the four edge
    /// distances.
    /// </summary>
    private List< BlockControl > GetBlocksByShootingstarItem( BlockControl bc )
    {
        var retSet = new List< BlockControl >();
        retSet.Add( bc );
        
        var distances = new[]{ bc.Y, AccessOption.CELL_Y - bc.Y, bc.X, AccessOption.CELL_X - bc.X };
        var maxDistance = Mathf.Max( distances );

        BlockControl blockControlBottom = null;
        BlockControl blockControlTop = null;
        BlockControl blockControlRight = null;
        BlockControl blockControlLeft = null;

        for ( int i = 1; i <= maxDistance; i++ )
        {
            blockControlTop = BlockControl.Get( bc.X, bc.Y + i );
            blockControlBottom = BlockControl.Get( bc.X, bc.Y - i );
            blockControlRight = BlockControl.Get( bc.X + i, bc.Y  );
            blockControlLeft = BlockControl.Get( bc.X - i, bc.Y  );
            if ( blockControlTop != null )
            {
                retSet.Add( blockControlTop );
            }

            if ( blockControlBottom != null )
            {
                retSet.Add( blockControlBottom );
            }
            
            if ( blockControlRight != null )
            {
                retSet.Add( blockControlRight );
            }

            if ( blockControlLeft != null )
            {
                retSet.Add( blockControlLeft );
            }
        }

        return retSet;
    }

    /// <summary>
    /// Returns bc followed by a three-wide cross: at each distance, a 3-cell strip is taken across
    /// each of the four arms. The diagonal cells next to bc appear twice, once from a vertical
    /// strip and once from a horizontal one; the visited list in CoActionTouchedBlockItem handles
    /// each of them once.
    /// </summary>
    private List< BlockControl > GetBlocksByShootingstarAndBigbang( BlockControl bc )
    {
        var retSet = new List<BlockControl>();
        retSet.Add(bc);

        var distances = new[] {bc.Y, AccessOption.CELL_Y - bc.Y, bc.X, AccessOption.CELL_X - bc.X};
        var maxDistance = Mathf.Max(distances);

        BlockControl blockControlBottom = null;
        BlockControl blockControlTop = null;
        BlockControl blockControlRight = null;
        BlockControl blockControlLeft = null;

        for (int i = 1; i <= maxDistance; i++)
        {
            for (int j = -1; j < 2; j++)
            {
                blockControlTop = BlockControl.Get(bc.X + j, bc.Y + i);
                if (blockControlTop != null)
                {
                    retSet.Add(blockControlTop);
                }
            }
            for (int j = -1; j < 2; j++)
            {
                blockControlBottom = BlockControl.Get(bc.X + j, bc.Y - i);
                if (blockControlBottom != null)
                {
                    retSet.Add(blockControlBottom);
                }
            }
            for (int j = -1; j < 2; j++)
            {
                blockControlRight = BlockControl.Get(bc.X + i, bc.Y + j);
                if (blockControlRight != null)
                {
                    retSet.Add(blockControlRight);
                }
            }
            for (int j = -1; j < 2; j++)
            {
                blockControlLeft = BlockControl.Get(bc.X - i, bc.Y + j);
                if (blockControlLeft != null)
                {
                    retSet.Add(blockControlLeft);
                }
            }
        }

        return retSet;
    }

    /// <summary>
    /// Starts falls for blocks with empty cells below, column by column from the bottom up, and
    /// returns whether any fall began. dropVolume counts the empty cells seen so far. A caged or
    /// fixed block resets it, so that block stays put and supports the blocks above it. A falling
    /// block's target moves up past cells whose layered piece is EMPTY, so a fall does not end
    /// there: with y0 and y1 empty under a block at y2, the target is y0, or y1 if y0 is layered
    /// EMPTY.
    /// </summary>
    private bool DropBlocks()
    {
        bool ret = false;
        for ( int x = AccessOption.CELL_X - 1; x >= 0; x-- )
        {
            int dropVolume = 0;
            for ( int y = 0; y < AccessOption.CELL_Y; y++ )
            {
                BlockControl bc = BlockControl.Get( x, y );
                LayeredBlockControl lbc = LayeredBlockControl.Get( x, y );

                if ( bc == null )
                {
                    dropVolume++;
                }
                else if ( lbc != null && lbc.BlockType == LayeredBlockControl.BLOCK_TYPE.CAGE )
                {
                    dropVolume = 0;
                }
                else if ( bc.IsFixed)
                {
                    dropVolume = 0;
                }
                else
                {
                    lbc = LayeredBlockControl.Get( x, y - dropVolume );
                    while ( dropVolume > 0 && ( lbc != null && lbc.BlockType == LayeredBlockControl.BLOCK_TYPE.EMPTY ) )
                    {
                        dropVolume--;
                        lbc = LayeredBlockControl.Get( x, y - dropVolume );
                    }

                    if ( dropVolume > 0 )
                    {
                        bc.MoveTo( x, y - dropVolume, 0.2f, true );
                        ret = true;
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Closes empty columns in puzzle mode and in episodes without regeneration. For each empty
    /// column, the first column to its right whose bottom cell holds a block slides into it. True
    /// is returned so Update checks again once the slide ends.
    /// </summary>
    private bool SweepBlocks()
    {
        bool ret = false;
        if ( ( playMode == PlaySceneHandler.PLAY_MODE.EPISODE && !this.episodePackage.isRegeneration ) ||
                playMode == PlaySceneHandler.PLAY_MODE.PUZZLE )
        {
            for ( int x = 0; x < AccessOption.CELL_X; x++ )
            {
                if ( IsColumnEmpty( x ) )
                {
                    for ( int i = x + 1; i < AccessOption.CELL_X; i++ )
                    {
                        if ( BlockControl.Get( i, 0 ) != null )
                        {
                            ret = true;
                            SweepColumn( i, x );
                            break;
                        }
                    }
                }
            }
        }

        return ret;
    }

    private bool IsColumnEmpty( int col )
    {
        for ( int y = 0; y < AccessOption.CELL_Y; y++ )
        {
            if ( BlockControl.Get( col, y ) != null )
            {
                return false;
            }
        }

        return true;
    }

    // 비교적 느린 블록 이동 (쓸리는 중)
    private void SweepColumn( int fromX, int toX )
    {
        // Moves each block of column fromX into the same row of column toX.
        for ( int y = 0; y < AccessOption.CELL_Y; y++ )
        {
            var bc = BlockControl.Get( fromX, y );
            if ( bc != null )
            {
                bc.MoveTo( toX, y, 0.2f, false );
            }
        }
    }

    // 점수 계산
    private void ComputeScore( int blockCount )
    {
        // Squared scoring favours big groups: 6 blocks give 6 * 6 * 5 = 180, while two groups of 3
        // give 90 in total. The total and the stage score rise together.
        var score = blockCount * blockCount * 5;

        totalScore += score;
        stageScore += score;

        if (null != onComputeScore)
            onComputeScore(totalScore, blockCount);
    }

    /// <summary>
    /// Counts a mission blocker as collected once its life reaches 0, or at once when isForce is
    /// set, as CoMergeBlock does for its merge target.
    /// </summary>
    private void UpdateBlockerUI( BlockControl bc, bool isForce = false )
    {
        if ( blockerMission.IsMissionBlocker( bc.BlockNum ) )
        {
            if ( bc.Life == 0 || isForce )
            {
                blockerMission.CollectBlocker( bc.BlockNum );
            }
        }
    }

    /// <summary>
    /// Layered pieces are keyed in the mission by their negated BlockNum, the same key
    /// GetBlockerIcon receives for them elsewhere.
    /// </summary>
    private void UpdateBlockerUI( LayeredBlockControl lbc, bool isForce = false )
    {
        if ( blockerMission.IsMissionBlocker( -lbc.BlockNum ) )
        {
            if ( lbc.Life == 0 || isForce )
            {
                blockerMission.CollectBlocker( -lbc.BlockNum );
            }
        }
    }

    /// <summary>
    /// Pulls the other combination blocks into bc and hits the covers under them, then plays bc's
    /// combination animation, which sets POP when done. After 0.7 seconds, the mission UI is
    /// updated and callback runs.
    /// </summary>
    private IEnumerator CoMergeCombination( List< BlockControl > _crushSet, BlockControl bc, System.Action callback = null )
    {
        var isClearLayeredBlockGame = this.episodePackage != null && this.episodePackage.isClearLayeredBlockGame;
        var bcPos = bc.transform.position;

        bcPos.z -= 0.1f;
        for ( var i = 0; i < _crushSet.Count; i++ )
        {
            if ( _crushSet[ i ] == bc )
            {
                continue;
            }

            var layeredBlockControl = LayeredBlockControl.Get( _crushSet[ i ].X, _crushSet[ i ].Y );
            if ( layeredBlockControl != null )
            {
                layeredBlockControl.Crush(this.blockerMission.GetBlockerIcon(-layeredBlockControl.BlockNum));

                if ( isClearLayeredBlockGame )
                {
                    this.UpdateBlockerUI( layeredBlockControl );
                }
            }

            _crushSet[i].MergeCombination(bcPos);
        }
        bc.AnimationCombination(this.blockerMission.GetBlockerIcon(bc.BlockNum), () =>
        {
            this.State = STATE.POP;
        });
        yield return new WaitForSeconds(0.7f);
        
        var isClearBlockerGame = this.episodePackage != null && this.episodePackage.isClearBlockerGame;
        if ( isClearBlockerGame )
        {
            this.UpdateBlockerUI( bc );
        }

        if ( callback != null )
        {
            callback();
        }
    }

    /// <summary>
    /// Moves the other items of the group to bc's position, with z lowered by 0.1. The 0.5 second
    /// wait matches the delay at the start of CoActionTouchedBlockItems.
    /// </summary>
    private IEnumerator CoMergeBlockItem( List< BlockControl > _crushSet, BlockControl bc )
    {
        var bcPos = bc.transform.position;

        bcPos.z -= 0.1f;
        for ( var i = 0; i < _crushSet.Count; i++ )
        {
            if ( _crushSet[ i ] == bc )
            {
                continue;
            }

            _crushSet[i].Merge( bcPos );
        }

        yield return new WaitForSeconds( 0.5f );
    }
    
    /// <summary>
    /// Pops a group of 5 or more: normal blocks are pulled into bc, blockers take a hit, and other
    /// types crash. After crushSpeed, bc is turned into a new block whose value depends on count
    /// and itemLevel. For bc itself, blocker removal and a forced mission count take the place of a
    /// pop.
    /// </summary>
    private IEnumerator CoMergeBlock( List< BlockControl > _crushSet, float crushSpeed,
        BlockControl bc, System.Action< int > callback = null )
    {
        var isClearBlockerGame = this.episodePackage.isClearBlockerGame;
        var isClearLayeredBlockGame = this.episodePackage != null && this.episodePackage.isClearLayeredBlockGame;
        var crushCnt = _crushSet.Count;
        var bcPos = bc.transform.position;

        bcPos.z -= 0.1f;
        var parm = new object[2];
        var count = 0;
        // Blocks leave the guard set as they are handled, and covers are hit except under
        // blockers.
        for ( int i = 0, crushSetCount = _crushSet.Count; i < crushSetCount; i++ )
        {
            if ( prevCrushSet.Contains( _crushSet[ i ] ) )
            {
                prevCrushSet.Remove( _crushSet[ i ] );
            }
            
            var layeredBlockControl = LayeredBlockControl.Get(_crushSet[i].X, _crushSet[i].Y);
            if ( layeredBlockControl != null && _crushSet[ i ].BlockType != BlockControl.BLOCK_TYPE.BLOCKER )
            {
                layeredBlockControl.Crush(this.blockerMission.GetBlockerIcon(-layeredBlockControl.BlockNum));

                if ( isClearLayeredBlockGame )
                {
                    this.UpdateBlockerUI( layeredBlockControl );
                }
            }
            
            if ( _crushSet[ i ] == bc )
            {
                if ( isClearBlockerGame )
                {
                    this.UpdateBlockerUI( _crushSet[ i ], true );
                }

                if ( _crushSet[i].BlockType == BlockControl.BLOCK_TYPE.BLOCKER )
                {
                    if ( _crushSet[i].BlockBlocker == BlockControl.BLOCK_BLOCKER.MOVEBOMB )
                    {
                        _crushSet[i].RemoveMoveBomb( true );
                    }
                    else if ( _crushSet[i].BlockBlocker == BlockControl.BLOCK_BLOCKER.SHININGCUBE )
                    {
                        _crushSet[i].RemoveShiningCube( true );
                    }
                    else if ( _crushSet[i].BlockBlocker == BlockControl.BLOCK_BLOCKER.AURORABOMB )
                    {
                        _crushSet[i].RemoveAurora( true );
                    }
                }

                // count includes bc, normal blocks and blockers, but not other types, which only
                // crash.
                count++;
                continue;
            }

            if ( _crushSet[ i ].BlockType == BlockControl.BLOCK_TYPE.BLOCK )
            {
                _crushSet[ i ].Merge( bcPos );
                count++;
            }
            else if ( _crushSet[ i ].BlockType == BlockControl.BLOCK_TYPE.BLOCKER )
            {
                count++;
                _crushSet[ i ].AnimationBlocker(this.blockerMission.GetBlockerIcon(_crushSet[ i ].BlockNum), isClearBlockerGame );

                if ( isClearBlockerGame )
                {
                    UpdateBlockerUI( _crushSet[ i ] );
                }
            }
            else
            {
                _crushSet[ i ].Crash( itemMode, layeredBlockControl != null );
            }

            // The pop sound and the running label step with the index, so the block at index 4
            // plays combo5.
            PlayPopSound( i + 1 );

            parm[ 0 ] = i + 1;
            parm[ 1 ] = bc;
            Scene.SendMessage< PlaySceneHandler >( "ShowScoreLabel", parm );
        }

        parm[ 0 ] = crushCnt;
        parm[ 1 ] = bc;
        Scene.SendMessage< PlaySceneHandler >( "ShowScoreLabelFinal", parm );

        yield return new WaitForSeconds( crushSpeed );

        // bc's cell is read before Reset and reused for Init.
        var bcX = bc.X;
        var bcY = bc.Y;
        bc.Reset();

        // With count 8, itemLevel 2 takes the second branch, while itemLevel 1 falls through to
        // the last branch.
        if ( count >= 9 && episodePackage.itemLevel >= 3 ) // 9타 : 색폭탄
        {
            BMSoundHelper.Play("create_9match", false);
            bc.Init( bcX, bcY, (byte)( bc.ColorType + 23 ), 0 );
        }
        else if ( count >= 7 && episodePackage.itemLevel >= 2 ) // 7타 : 폭탄
        {
            BMSoundHelper.Play("create_5_8match", false);
            bc.Init( bcX, bcY, (byte)23, 0 );
        }
        else
        {
            BMSoundHelper.Play("create_5_8match", false);
            // In the last branch, bc gets value 22 when no block of its column survives outside
            // this group; otherwise it gets 21 or 22 at random.
            bool bcOnColumn = true;
            for ( int i = 0; i < AccessOption.CELL_Y; i++ )
            {
                BlockControl blockControl = BlockControl.Get( bcX, i );
                if ( _crushSet.Contains( blockControl ) || blockControl == null )
                {
                    continue;
                }

                bcOnColumn = false;
                break;
            }

            if ( bcOnColumn )
            {
                bc.Init( bcX, bcY, (byte)22, 0 );
            }
            else
            {
                bc.Init( bcX, bcY, (byte)Random.Range( 21, 23 ), 0 );
            }
        }

        // bc stays on the board as a new block, so it is removed from the guard set here.
        if ( this.prevCrushSet.Contains( bc ) )
        {
            this.prevCrushSet.Remove( bc );
        }
        State = STATE.POP;

        if ( callback != null )
        {
            callback( crushCnt );
        }
    }
    
    /// <summary>
    /// Pops a group in waves from its first block. Each wave pops its blocks, queues their
    /// neighbours still in the set, then waits crushSpeed. A row of three tapped at one end pops in
    /// three waves. After the wave that empties the set, the wait is 0 and the final label is sent.
    /// If a wave queues nothing while blocks remain, the next wave restarts from the first
    /// remaining block.
    /// </summary>
    private IEnumerator CoCrushBlockSpread( List< BlockControl > _crushSet, float crushSpeed,
            BlockControl bc, System.Action< int > callback = null )
    {
        var isClearBlockerGame = this.episodePackage != null && this.episodePackage.isClearBlockerGame;
        var isClearLayeredBlockGame = this.episodePackage != null && this.episodePackage.isClearLayeredBlockGame;

        var crushCnt = _crushSet.Count;

        var spreadList = new List< BlockControl >();
        var nextSpreadList = new List< BlockControl >();

        var spreadStep = 0;
        while ( _crushSet.Count > 0 )
        {
            if ( this.prevCrushSet.Contains( _crushSet[ 0 ] ) )
            {
                this.prevCrushSet.Remove( _crushSet[ 0 ] );
            }
            
            // row, col이 -1 인 블록들은 텔레포트됐거나 팝핑됐기때문에 예외처리.
            if ( _crushSet[ 0 ].X < 0 && _crushSet[ 0 ].Y < 0 )
            {
                _crushSet.Remove( _crushSet[ 0 ] );
                continue;
            }

            if ( spreadList.Count == 0 )
            {
                spreadList.Add( _crushSet[ 0 ] );
            }

            foreach ( var op in spreadList )
            {
                if ( this.prevCrushSet.Contains( op ) )
                {
                    this.prevCrushSet.Remove( op );
                }
                
                _crushSet.Remove( op );

                var left    = BlockControl.Get( op.X - 1, op.Y );
                var right   = BlockControl.Get( op.X + 1, op.Y );
                var top     = BlockControl.Get( op.X, op.Y + 1 );
                var bottom  = BlockControl.Get( op.X, op.Y - 1 );

                
                if ( left != null && _crushSet.Contains( left ) )
                {
                    nextSpreadList.Add( left );
                }

                if ( right != null && _crushSet.Contains( right ) )
                {
                    nextSpreadList.Add( right );
                }

                if ( top != null && _crushSet.Contains( top ) )
                {
                    nextSpreadList.Add( top );
                }

                if ( bottom != null && _crushSet.Contains( bottom ) )
                {
                    nextSpreadList.Add( bottom );
                }

                // The pop sound rises with the wave number, not the block count.
                PlayPopSound( spreadStep + 1 );
                
                var layeredBlockControl = LayeredBlockControl.Get(op.X, op.Y);
                if( layeredBlockControl != null )
                {
                    layeredBlockControl.Crush(this.blockerMission.GetBlockerIcon(-layeredBlockControl.BlockNum));

                    if ( isClearLayeredBlockGame )
                    {
                        this.UpdateBlockerUI( layeredBlockControl );
                    }
                }

                // Blockers take a hit instead of popping; other blocks crash with a flag that
                // tells whether a cover was under them.
                if ( op.BlockType == BlockControl.BLOCK_TYPE.BLOCKER )
                {
                    op.AnimationBlocker(this.blockerMission.GetBlockerIcon(op.BlockNum), isClearBlockerGame );

                    if ( isClearBlockerGame )
                    {
                        this.UpdateBlockerUI( op );
                    }
                }
                else
                {
                    op.Crash( itemMode, layeredBlockControl != null );
                }

                var parm = new object[2];
                parm[ 0 ] = spreadStep + 1;
                parm[ 1 ] = bc;
                Scene.SendMessage< PlaySceneHandler >( "ShowScoreLabel", parm );

                if ( _crushSet.Count == 0 )
                {
                    crushSpeed = 0f;

                    parm[ 0 ] = crushCnt;
                    Scene.SendMessage< PlaySceneHandler >( "ShowScoreLabelFinal", parm );
                }
            }

            // A cell touching two blocks of this wave is queued once.
            spreadList = nextSpreadList.Distinct().ToList();
            nextSpreadList.Clear();

            spreadStep++;
            yield return new WaitForSeconds( crushSpeed );
        }

        State = STATE.POP;

        if ( callback != null )
        {
            callback( crushCnt );
        }
    }

    /// <summary>
    /// Hammer effect. The state field is written directly, so the setter's stability check is
    /// skipped. Each target and any cover under it are crushed, and after 1 second POP starts the
    /// settle pass and the item use is reported.
    /// </summary>
    private IEnumerator CoCrushIceHammer( CrushBlockSet< BlockControl > _crushSet )
    {
        var isClearLayeredBlockGame = this.episodePackage != null && this.episodePackage.isClearLayeredBlockGame;
        this.state = STATE.ANIMATE;

        BMSoundHelper.Play("item_ice", false, 1f);

        foreach ( var crush in _crushSet )
        {
            var layeredBlockControl = LayeredBlockControl.Get( crush.X, crush.Y );
            
            if ( layeredBlockControl != null )
            {
                layeredBlockControl.Crush(this.blockerMission.GetBlockerIcon(-layeredBlockControl.BlockNum));

                if ( isClearLayeredBlockGame )
                {
                    this.UpdateBlockerUI( layeredBlockControl );
                }
                crush.Crash(itemMode, true);
            }
            else
            {
                crush.Crash(itemMode, false);
            }
        }

        yield return new WaitForSeconds( 1f );
        State = STATE.POP;
        Scene.SendMessage< PlaySceneHandler >( "OnCompleteItemUse", itemMode );
    }

    /// <summary>
    /// Magic stick effect: recolours the area with the chosen colour and shows the snow effect at
    /// the touched block. After 1.2 seconds it sets POP and reports the item use.
    /// </summary>
    private IEnumerator CoEffectMagicStick( CrushBlockSet< BlockControl > _crushSet, int color, BlockControl _touchedBlock )
    {
        this.state = STATE.ANIMATE;

        BMSoundHelper.Play("item_magic", false, 1f);

        var go = BMPool.GetItem("SnowFlower",null);
        var pos = _touchedBlock.transform.position;
        pos.z--;
        go.transform.position = pos;

        foreach ( var crush in _crushSet )
        {
            crush.ChangeColor( color, BoardControl.ITEM_MODE.MAGIC_STICK );
        }

        yield return new WaitForSeconds( 1.2f );

        State = STATE.POP;
        Scene.SendMessage< PlaySceneHandler >( "OnCompleteItemUse", itemMode );
    }

    /// <summary>
    /// Runs once per change in TouchCnt. Each aurora bomb whose life is at 0 or below recolours its
    /// 3 by 3 area.
    /// </summary>
    public void AnimationAurora()
    {
        //매터치마다 터치수가 변하니까 변할때마다 오로라 실행
        if ( this.prevTouchCnt == this.TouchCnt )
        {
            return;
        }
        this.prevTouchCnt = this.TouchCnt;
        var aurorabombs = BlockControl.aurorabombs;
        for ( int i = 0, cnt = aurorabombs.Count; i < cnt; i++ )
        {
            if ( aurorabombs[ i ].Life <= 0 )
            {
                var crushList = GetNeighboringBlocks( aurorabombs[ i ], 1 );
                StartCoroutine( CoEffectAurora( crushList, aurorabombs[ i ] ) );
                StateElpSec = 0f;
            }
        }
    }

    /// <summary>
    /// Gives the bomb, and the normal blocks around it, new random colours that avoid matching
    /// neighbours. With all 9 cells present, GetNeighboringBlocks lists them by column: i - 3 is
    /// the cell to the left, and within a column i - 1 is the cell below, which are the entries
    /// compared. Blocks that are neither normal nor the bomb keep their colour.
    /// </summary>
    private IEnumerator CoEffectAurora( CrushBlockSet< BlockControl > _crushSet, BlockControl _touchedBlock )
    {
        this.state = STATE.ANIMATE;
        
        BMSoundHelper.Play("item_magic", false, 1f);

        int colorCount = System.Enum.GetNames( typeof(BlockControl.BLOCK_COLOR)).Length;
        var color = UnityEngine.Random.Range( 1, colorCount );
        for ( int i = 0, count = _crushSet.Count; i < count; i++ )
        {
            if ( _crushSet[i] != _touchedBlock && _crushSet[i].BlockType != BlockControl.BLOCK_TYPE.BLOCK )
            {
                continue;
            }

            while ( true )
            {
                color = UnityEngine.Random.Range( 1, colorCount );
                if ( 0 < i && i <= 2 && _crushSet[ i - 1 ].ColorType == color )
                {
                    continue;
                }

                if ( i > 2 &&
                        ( _crushSet[ i - 3 ].ColorType == color ||
                          _crushSet[ i - 1 ].ColorType == color ) )
                {
                    continue;
                }

                break;
            }

            if ( _crushSet[i] == _touchedBlock )
            {
                _crushSet[ i ].AnimationAurora( color );
            }
            else
            {
                _crushSet[ i ].ChangeColor( color, BoardControl.ITEM_MODE.MAGIC_STICK );
            }
        }

        yield return new WaitForSeconds( 1.2f );

        this.State = STATE.POP;
    }

    /// <summary>
    /// Waits for the end of a turn and judges it. Score games pay penguin coins in episode 3, stop
    /// bomb animations, and report a clear when the board had no move left. Blocker and layered
    /// games lock input, wait for item chains, and then report a clear when the mission is complete
    /// or a failure when moves are out. A turn that did not clear sets off move bombs whose life is
    /// spent and runs auroras; item hints refresh last.
    /// </summary>
    private IEnumerator CoWaitAnimationTime(bool isClear)
    {
        if ( this.episodePackage.isScoreGame )
        {
            if ( this.episodePackage.num == 3 )
            {
                this.GetCoinForPenguinEpisode();
            }

            BlockControl.StopAnimationAllBomb();

            if(isClear)
                if ( onClearStage != null ) onClearStage(true);
        }
        else
        {
            float clearWaitTime = 0;
            Scene.Lock();
            // Waits in 0.5 second steps while item chains run. The check comes before each wait,
            // so the longest wait is 7 steps, 3.5 seconds, ending when clearWaitTime passes 3.
            while ( true )
            {
                if ( isAnimateItem == false || clearWaitTime > 3f )
                {
                    break;
                }

                yield return new WaitForSeconds( 0.5f );

                clearWaitTime += 0.5f;
            }

            // 클리어 애니메이션
            yield return new WaitForSeconds( 0.1f );
            Scene.Unlock();


            if ( blockerMission.IsMissionComplete() )
            {
                this.endStage = true;
                BlockControl.StopAnimationAllBomb();

                isClear = true;

                if ( onClearStage != null ) onClearStage(true);
            }
            else
            {
                if ( this.touchLimit > 0 && this.TouchCnt <= 0 )
                {
                    isClear = false;

                    if ( onClearStage != null ) onClearStage(false);
                }
            }
        }
        if ( isClear == false )
        {
            // Each spent move bomb explodes with input locked, and its callback reports the
            // failure.
            var mb = BlockControl.movebombs;
            int moveBombCount = 0;
            for ( int i = 0, cnt = mb.Count; i < cnt; i++ )
            {
                if ( mb[ i ].Life <= 0 )
                {
                    Scene.Lock();
                    mb[ i ].AnimationExplosion( this.OnCompleteAnimationExplosion );
                    moveBombCount++;
                    isClear = false;
                }
            }

            AnimationAurora();
        }

        SetBlockState();
    }

    /// <summary>
    /// Called from the State setter on entering IDLE with a stable board. Episodes raise
    /// onBecomeStable and start the judgement coroutine if the object is active, since Unity cannot
    /// start a coroutine on an inactive object. In puzzle mode, a board with no move left ends the
    /// stage: cleared if empty, failed otherwise.
    /// </summary>
    public void BecomeStable( bool _state )
    {
        var isClear = this.IsClearStage();
        if ( playMode == PlaySceneHandler.PLAY_MODE.EPISODE )
        {
            if (onBecomeStable != null) onBecomeStable(_state);

            if ( this.gameObject.activeSelf == false )
            {
                return;
            }

            StartCoroutine( CoWaitAnimationTime(isClear) );
        }
        else if ( playMode == PlaySceneHandler.PLAY_MODE.PUZZLE )
        {
            var leftBlocks = GetRemainBlocks();
            
            if ( isClear )
            {
                if ( leftBlocks.Count == 0 )
                {
                    if ( onClearStage != null ) onClearStage(true);
                }
                else
                {
                    if ( onClearStage != null ) onClearStage(false);
                }
            }
        }
    }

    /// <summary>
    /// Only the first explosion before endStage is set reports failure. Setting endStage also stops
    /// RefreshBlocker from ticking bomb lives.
    /// </summary>
    private void OnCompleteAnimationExplosion()
    {
        if ( endStage == false )
        {
            if ( onClearStage != null ) onClearStage(false);
        }
        endStage = true; // 이벤트 종료후 강제로 끌수 없게함
    }

    /// <summary>
    /// Returns true when no move remains. In episodes without regeneration, that means no item is
    /// left and no group reaches MinCrushBlockCount; in puzzle mode, no group of 2 or more.
    /// Regenerating episodes and other modes return false. The elapsed-state timer resets unless a
    /// move was found first.
    /// </summary>
    private bool IsClearStage()
    {
        bool isClear = false;
        if ( this.playMode == PlaySceneHandler.PLAY_MODE.EPISODE && !this.episodePackage.isRegeneration )
        {
            var leftBlocks = GetRemainBlocks();
            for ( int i = 0; i < leftBlocks.Count; i++ )
            {
                if ( leftBlocks[ i ].BlockType == BlockControl.BLOCK_TYPE.ITEM )
                {
                    return false;
                }

                var matchedBlocks = this.GetMatchedBlocks(leftBlocks[i]);
                var retSet = ( CrushBlockSet< BlockControl > ) matchedBlocks[ 0 ];
                if ( retSet.Count >= this.MinCrushBlockCount )
                {
                    return false;
                }
            }

            isClear = true;
        }
        else if ( playMode == PlaySceneHandler.PLAY_MODE.PUZZLE )
        {
            var leftBlocks = GetRemainBlocks();
            for ( int i = 0; i < leftBlocks.Count; i++ )
            {
                var matchedBlocks = this.GetMatchedBlocks(leftBlocks[i]);
                var retSet = ( CrushBlockSet< BlockControl > )matchedBlocks[0];
                if ( retSet.Count >= 2 )
                {
                    return false;
                }
            }

            isClear = true;
        }

        this.StateElpSec = 0f;

        return isClear;
    }

    /// <summary>
    /// 0 lists blocks column by column; 1 lists them in the order BMTool.ExecuteForEachRandomIndex
    /// visits; any other value behaves like 0.
    /// </summary>
    public List< BlockControl > GetRemainBlocks( int randomIndex = 0 )
    {
        var retData = new List< BlockControl >();
        switch ( randomIndex )
        {
            case 0 :
            {
                for ( int x = 0; x < AccessOption.CELL_X; x++ )
                {
                    for ( int y = 0; y < AccessOption.CELL_Y; y++ )
                    {
                        var block = BlockControl.Get( x, y );
                        if ( block != null )
                        {
                            retData.Add( block );
                        }
                    }
                }
            }
                break;
            case 1 :
            {
                var remainBlocks = new List< BlockControl >();
                for ( int x = 0; x < AccessOption.CELL_X; x++ )
                {
                    for ( int y = 0; y < AccessOption.CELL_Y; y++ )
                    {
                        var block = BlockControl.Get( x, y );
                        if ( block != null )
                        {
                            remainBlocks.Add( block );
                        }
                    }
                }

                BMCommon.BMTool.ExecuteForEachRandomIndex( 0, remainBlocks.Count - 1, i =>
                {
                    retData.Add( remainBlocks[ i ] );
                    return true;
                } );
            }
                break;
            default :
            {
                for ( int x = 0; x < AccessOption.CELL_X; x++ )
                {
                    for ( int y = 0; y < AccessOption.CELL_Y; y++ )
                    {
                        var block = BlockControl.Get( x, y );
                        if ( block != null )
                        {
                            retData.Add( block );
                        }
                    }
                }
            }
                break;
        }

        return retData;
    }

    public List< LayeredBlockControl > GetRemainLayeredBlocks()
    {
        var retData = new List< LayeredBlockControl >();

        for ( int x = 0; x < AccessOption.CELL_X; x++ )
        {
            for ( int y = 0; y < AccessOption.CELL_Y; y++ )
            {
                var block = LayeredBlockControl.Get( x, y );
                if ( block != null )
                {
                    retData.Add( block );
                }
            }
        }

        return retData;
    }

    /// <summary>
    /// Recolours the set in the given index order with random colours, in about five bursts.
    /// groupCount is Count / 5, at least 1, and a pause follows each multiple of it after the first
    /// block: with 23 blocks, groupCount is 4 and pauses come after i = 4, 8, 12, 16 and 20. The
    /// state field goes to ANIMATE directly and to POP at the end, and then the item use is
    /// reported.
    /// </summary>
    private IEnumerator CoChangeBlockColor( CrushBlockSet< BlockControl > _blockSet, int[] _randomCrushIndex,
            float delay = 0f, System.Action callback = null )
    {
        Debugger.Assert( _blockSet != null, "BoardControl.CoChangeBlockColor : _blockSet is null" );

        state = STATE.ANIMATE;

        BMSoundHelper.Play("item_change", false, 1f);

        int groupCount = _blockSet.Count / 5;
        if ( groupCount < 1 )
        {
            groupCount = 1;
        }

        for ( int i = 0; i < _blockSet.Count; i++ )
        {
            var color = UnityEngine.Random.Range( 1, System.Enum.GetNames( typeof(BlockControl.BLOCK_COLOR) ).Length );
            _blockSet[ _randomCrushIndex[ i ] ].SetColor( color );

            _blockSet[ _randomCrushIndex[ i ] ].ChangeColorWithAnimation(BLOCK_SCALE_SPEED );

            if ( i != 0 && i % groupCount == 0 )
            {
                yield return new WaitForSeconds( BLOCK_NEXT_SCALE_SPEED );
            }
        }

        State = STATE.POP;

        Scene.SendMessage< PlaySceneHandler >( "OnCompleteItemUse", itemMode );

        if ( callback != null )
        {
            callback();
        }
    }

    /// <summary>
    /// The sound name runs from combo1 to combo9; steps past 9 reuse combo9.
    /// </summary>
    private void PlayPopSound( int combo )
    {
        var count = combo.ToString();

        if ( combo >= 9 )
        {
            count = "9";
        }

        var soundName = "combo" + count;
        
        BMSoundHelper.Play(soundName, false, 1f);
    }

    /// <summary>
    /// Decides whether two taps chose the same group. Both sets must be the same size and, after
    /// sorting by descending Y then ascending X, hold the same cell and colour at each position.
    /// Returns the second set sorted that way, or null.
    /// </summary>
    private List< BlockControl > CompareCrushBlockSet( CrushBlockSet< BlockControl > blockSet1, CrushBlockSet< BlockControl > blockSet2 )
    {
        if ( blockSet1.Count == blockSet2.Count )
        {
            var list1 = blockSet1.ToList();
            list1.Sort( ( e1, e2 ) =>
                    e1.Y == e2.Y ? e1.X.CompareTo( e2.X ) : e2.Y.CompareTo( e1.Y ) );
            var list2 = blockSet2.ToList();
            list2.Sort( ( e1, e2 ) =>
                    e1.Y == e2.Y ? e1.X.CompareTo( e2.X ) : e2.Y.CompareTo( e1.Y ) );

            for ( int i = 0; i < list1.Count; i++ )
            {
                var e1 = list1[ i ].GetComponent< BlockControl >();
                var e2 = list2[ i ].GetComponent< BlockControl >();
                if ( e1.X != e2.X || e1.Y != e2.Y || e1.ColorType != e2.ColorType )
                {
                    return null;
                }
            }

            return list2;
        }

        return null;
    }

    /// <summary>
    /// Finds a group of the given colour with at least count blocks, scanning columns left to right
    /// and rows upward. Returns an empty list when none exists.
    /// </summary>
    public List< BlockControl > GetMissionBlocks( int color, int count )
    {
        var retSet = new System.Collections.Generic.HashSet< BlockControl >();

        // The outer loop stops too once a group is found, so a later column cannot replace it.
        for ( int x = 0; x < AccessOption.CELL_X && retSet.Count == 0; x++ )
        {
            for ( int y = 0; y < AccessOption.CELL_Y; y++ )
            {
                var block = BlockControl.Get( x, y );
                if ( block == null )
                {
                    continue;
                }

                if ( block.ColorType != color )
                {
                    continue;
                }

                var matchedBlocks = this.GetMatchedBlocks(block);
                var matchedBlockSet = ( CrushBlockSet< BlockControl > )matchedBlocks[0];
                if ( matchedBlockSet.Count >= count )
                {
                    retSet = matchedBlockSet;
                    break;
                }
            }
        }

        return retSet.ToList();
    }
    
    /// <summary>
    /// Returns [blocks of this colour, size of its largest connected group]. With 6 red blocks
    /// split into groups of 4 and 2, it gives [6, 4].
    /// </summary>
    public int[] MatchedBlockCountByColor( int color )
    {
        var retSet = new System.Collections.Generic.HashSet< BlockControl >();
        var matchedBlockCount = 0;

        for ( int x = 0; x < AccessOption.CELL_X; x++ )
        {
            for ( int y = 0; y < AccessOption.CELL_Y; y++ )
            {
                var indexBlock = BlockControl.Get( x, y );
                if ( indexBlock == null )
                {
                    continue;
                }

                if ( indexBlock.ColorType != color )
                {
                    continue;
                }
                matchedBlockCount++;

                var matchedBlocks = this.GetMatchedBlocks(indexBlock);
                var matchedBlockSet = ( CrushBlockSet< BlockControl > )matchedBlocks[ 0 ];

                if ( matchedBlockSet.Count > retSet.Count )
                {
                    retSet = matchedBlockSet;
                }
            }
        }

        return new int[] { matchedBlockCount, retSet.Count };
    }
    
    /// <summary>
    /// Returns every block of the colour anywhere on the board, skipping clear-neighbour blockers;
    /// this is the UFO's area.
    /// </summary>
    public List< BlockControl > MatchedBlockByColor( int color )
    {
        var retSet = new List< BlockControl >();

        for ( int x = 0; x < AccessOption.CELL_X; x++ )
        {
            for ( int y = 0; y < AccessOption.CELL_Y; y++ )
            {
                var indexBlock = BlockControl.Get( x, y );
                if ( indexBlock == null )
                {
                    continue;
                }

                if ( indexBlock.IsClearNeighbor == false && indexBlock.ColorType == color )
                {
                    retSet.Add( indexBlock );
                }
            }
        }

        return retSet;
    }

    /// <summary>
    /// Returns the largest connected group on the board; a later group of equal size does not
    /// replace an earlier one.
    /// </summary>
    public List< BlockControl > GetBiggestMatchedBlocks()
    {
        var retSet = new System.Collections.Generic.HashSet< BlockControl >();
        var temp = new System.Collections.Generic.HashSet< BlockControl >();
        for ( int x = 0; x < AccessOption.CELL_X; x++ )
        {
            for ( int y = 0; y < AccessOption.CELL_Y; y++ )
            {
                var block = BlockControl.Get( x, y );
                if ( block == null )
                {
                    continue;
                }

                if ( temp.Contains( block ) )
                {
                    continue;
                }

                var matchedBlocks = this.GetMatchedBlocks(block);
                var matchedBlockSet = ( CrushBlockSet< BlockControl > )matchedBlocks[0];
                if ( matchedBlockSet.Count > retSet.Count )
                {
                    retSet = matchedBlockSet;
                }
            }
        }

        return retSet.ToList();
    }

    /// <summary>
    /// Among item groups, finds the one whose effect covers the most blocks and returns [the item
    /// group, the blocks it would hit], using the same rules as GetMatchedBlocksByItems. Unlike the
    /// tap path, the origin is the scanned item, two UFOs list the board in grid order, and
    /// multi-item results keep penguins.
    /// </summary>
    public object[] GetBiggestMatchedBlockItems()
    {
        var biggestItemSet = new List< BlockControl >();
        var biggestMatchedBlocks = new List< BlockControl >();
        var temp = new List< BlockControl >();
        var rtnMatchedItems = new List<BlockControl>();

        for ( int x = 0; x < AccessOption.CELL_X; x++ )
        {
            for ( int y = 0; y < AccessOption.CELL_Y; y++ )
            {
                var block = BlockControl.Get( x, y );
                if ( block == null )
                {
                    continue;
                }

                if ( temp.Contains( block ) )
                {
                    continue;
                }

                if ( block.BlockType != BlockControl.BLOCK_TYPE.ITEM )
                {
                    continue;
                }

                var matchedBlocks = GetMatchedBlocks( block );
                var itemSet = (( CrushBlockSet< BlockControl > )matchedBlocks[ 0 ]).ToList();
                if ( itemSet.Count > 1 )
                {
                    var aItemCount = new int[3];
                    var ufoColor = 0;
                    for ( int i = 0, itemSetCount = itemSet.Count; i < itemSetCount; i++ )
                    {
                        if ( itemSet[ i ].BlockItem == BlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL ||
                                itemSet[ i ].BlockItem == BlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW )
                        {
                            aItemCount[ 0 ]++;
                        }
                        else if ( itemSet[ i ].BlockItem == BlockControl.BLOCK_ITEM.BIGBANG )
                        {
                            aItemCount[ 1 ]++;
                        }
                        else if ( itemSet[ i ].BlockItem == BlockControl.BLOCK_ITEM.UFO )
                        {
                            ufoColor = itemSet[ i ].ColorType;
                            aItemCount[ 2 ]++;
                        }
                    }

                    if ( aItemCount[ 2 ] >= 2 ) // 유니콘 유니콘
                    {
                        rtnMatchedItems = this.GetRemainBlocks();
                    }
                    else if ( aItemCount[ 2 ] > 0 && ( aItemCount[ 1 ] > 0 || aItemCount[ 0 ] > 0 ) )
                    {
                        rtnMatchedItems = this.MatchedBlockByColor( ufoColor );
                    }
                    else
                    {
                        if ( aItemCount[ 1 ] >= 2 )
                        {
                            rtnMatchedItems = this.GetNeighboringBlocks( block, 3 ).ToList();
                        }
                        else if ( aItemCount[ 1 ] > 0 && aItemCount[ 0 ] > 0 )
                        {
                            rtnMatchedItems = this.GetBlocksByShootingstarAndBigbang( block );
                        }
                        else if ( aItemCount[ 0 ] >= 2 )
                        {
                            rtnMatchedItems = this.GetBlocksByShootingstarItem( block );
                        }
                    }
                }
                else
                {
                    var animatedBlockCountAtOnce = 0;
                    rtnMatchedItems = this.GetMatchedBlocksByItem( itemSet[ 0 ], ref animatedBlockCountAtOnce );
                }

                // A strictly larger result wins, so ties keep the first item group found.
                if ( biggestMatchedBlocks.Count < rtnMatchedItems.Count )
                {
                    biggestItemSet = itemSet;
                    biggestMatchedBlocks = rtnMatchedItems;
                }
            }
        }

        var retVal = new object[2];
        retVal[ 0 ] = biggestItemSet;
        retVal[ 1 ] = biggestMatchedBlocks;
        return retVal;
    }

    public void ResetSelectedBlock()
    {
        var crushSet = GetRemainBlocks();
        for ( int i = 0; i < crushSet.Count; i++ )
        {
            crushSet[ i ].Select( false );
        }
    }
    
    /// <summary>
    /// Runs once per accepted tap and calls ReduceLife on each move bomb and aurora bomb that still
    /// has life, until the stage has ended.
    /// </summary>
    private void RefreshBlocker()
    {
        // 움직이는 폭탄
        var movebombs = BlockControl.movebombs;
        if ( movebombs.Count > 0 && endStage == false )
        {
            for ( int i = 0, cnt = movebombs.Count; i < cnt; i++ )
            {
                if ( movebombs[ i ].Life > 0 )
                {
                    movebombs[ i ].ReduceLife( false );
                }
            }
        }

        var aurorabombs = BlockControl.aurorabombs;
        if ( aurorabombs.Count > 0 && endStage == false )
        {
            for ( int i = 0, cnt = aurorabombs.Count; i < cnt; i++ )
            {
                if ( aurorabombs[ i ].Life > 0 )
                {
                    aurorabombs[ i ].ReduceLife( true );
                }
            }
        }
    }

    /// <summary>
    /// Swaps the shining cubes and holds item hints back while they change. With cubes present,
    /// SetBlockState is blocked and runs 0.7 seconds later through InvokeSetBlockState.
    /// </summary>
    public void RefreshShiningCube()
    {
        this.isAnimationShiningCube = true;
        
        var shiningcubes = BlockControl.shiningcubes;
        
        // shiningCube가 없다면 애니메이션이 끝난것임
        if ( shiningcubes.Count == 0 )
        {
            this.isAnimationShiningCube = false;
        }
        else
        {
            // shiningCube가 모두 change된후에 애니메이션이 끝나기로함. 리듬감+시간걸림 방지
            this.isAnimationShiningCube = true;
            Invoke( "InvokeSetBlockState", 0.7f );
        }
        
        for ( int i = 0, cnt = shiningcubes.Count; i < cnt; i++ )
        {
            shiningcubes[ i ].ChangeShiningCube();
        }
    }

    /// <summary>
    /// Spreads frozen stars once per turn. If the star count fell since the last call, the spread
    /// is skipped. Otherwise one random plain, uncovered neighbour of any star is frozen; the
    /// frozenstar tutorial at stage 1 uses a fixed cell instead. If no move is left afterwards,
    /// SNOW_MAN mode recolours the board.
    /// </summary>
    public void RefreshFrozenStar()
    {
        var frozenstars = BlockControl.frozenstars;

        if ( prevFrozenStarCount != 0 && prevFrozenStarCount > frozenstars.Count )
        {
            prevFrozenStarCount = BlockControl.frozenstars.Count;
            return;
        }

        if ( frozenstars.Count > 0 )
        {
            if ( this.episodePackage.name == "frozenstar" && this.StageNum == 1 && GameObject.Find( "TutorialHandler" ) != null )
            {
                BlockControl.Get( 3, 7 ).AnimationFrozenStar();
            }
            else
            {
                var retList = new List< BlockControl >();
                for ( int j = 0, count = frozenstars.Count; j < count; j++ )
                {
                    var neighbors = GetUpDownLeftAndRight( frozenstars[ j ] );
                    for ( int i = 0; i < neighbors.Count; i++ )
                    {
                        if ( neighbors[ i ] == frozenstars[ j ] )
                        {
                            continue;
                        }

                        if ( neighbors[ i ].BlockType == BlockControl.BLOCK_TYPE.BLOCK && !retList.Contains( neighbors[ i ] ) )
                        {
                            var lbc = LayeredBlockControl.Get(neighbors[i].X, neighbors[i].Y);

                            if ( lbc == null )
                            {
                                retList.Add( neighbors[ i ] );
                            }
                        }
                    }
                }

                if ( retList.Count > 0 )
                {
                    var rndInt = UnityEngine.Random.Range( 0, retList.Count );
                    retList[ rndInt ].AnimationFrozenStar();
                }
            }

            // Same no-move test as IsClearStage uses for episodes.
            var leftBlocks = GetRemainBlocks();
            var isClear = true;
            for ( int i = 0; i < leftBlocks.Count; i++ )
            {
                if ( leftBlocks[ i ].BlockType == BlockControl.BLOCK_TYPE.ITEM )
                {
                    isClear = false;
                    break;
                }

                var matchedBlocks = this.GetMatchedBlocks(leftBlocks[i]);
                var retSet = ( CrushBlockSet< BlockControl > )matchedBlocks[0];
                if ( retSet.Count >= MinCrushBlockCount )
                {
                    isClear = false;
                    break;
                }
            }

            if ( isClear )
            {
                SetItemMode( BoardControl.ITEM_MODE.SNOW_MAN );
                ChangeRemainBlockColor();
            }
        }

        prevFrozenStarCount = BlockControl.frozenstars.Count;
    }

    /// <summary>
    /// Delayed end of the shining-cube change, after which item hints refresh.
    /// </summary>
    private void InvokeSetBlockState()
    {
        this.isAnimationShiningCube = false;
        SetBlockState();
    }

    /// <summary>
    /// Intro drop. Each block and layered piece is placed above the grid at 1.7 board heights plus
    /// up to 2.3 random cells. The sequence then drops them row by row from the bottom, 0.1 seconds
    /// apart, and sends OnCompleteMarchingBlock after a further 0.5 seconds. With 10 rows, the
    /// sequence runs 10 * 0.1 + 0.5 = 1.5 seconds.
    /// </summary>
    public void MarchingBlocks()
    {
        marchingBlks = new Sequence(
                new SequenceParms().OnComplete( () =>
                        {
                            Scene.CurrentScene().SendMessage( "OnCompleteMarchingBlock" );
                        }
                )
        );

        for ( int y = 0; y < AccessOption.CELL_Y; y++ )
        {
            for ( int x = 0; x < AccessOption.CELL_X; x++ )
            {
                var bc = BlockControl.Get(x, y);
                var lbc = LayeredBlockControl.Get(x, y);
                if ( bc != null )
                {
                    var pos = BlockControl.GetPos(x, AccessOption.CELL_Y * 1.7f);
                    pos.y += ( UnityEngine.Random.value * 2.3f ) * AccessOption.CELL_SCALE;
                    bc.transform.localPosition = pos;

                    // The block and its target position travel as callback parameters, so each
                    // callback moves its own block.
                    marchingBlks.AppendCallback( parm =>
                    {
                        var eb   = (BlockControl)( (object[])parm.parms )[ 0 ];
                        var epos = (Vector3)( (object[])parm.parms )[ 1 ];
                        eb.MoveFrom(epos, 0.6f, true);
                    }, bc, pos );
                }
				
                if(lbc != null)
                {
                    var pos = LayeredBlockControl.GetPos(x, AccessOption.CELL_Y * 1.7f);
                    pos.y += (UnityEngine.Random.value * 2.3f) * AccessOption.CELL_SCALE;
                    lbc.transform.localPosition = pos;

                    marchingBlks.AppendCallback( parm =>
                    {
                        var eb   = (LayeredBlockControl)( (object[])parm.parms )[ 0 ];
                        var epos = (Vector3)( (object[])parm.parms )[ 1 ];
                        eb.MoveFrom(epos, 0.6f, true);
                    }, lbc, pos );
                }
            }

            marchingBlks.AppendInterval( 0.1f );
        }

        marchingBlks.AppendInterval( 0.5f );
        marchingBlks.Play();
    }

    /// <summary>
    /// Stops the intro and returns shine and snow effects to the pool.
    /// </summary>
    public void StopAllBlockAction()
    {
        if ( this.marchingBlks != null )
        {
            HOTween.Kill( this.marchingBlks );
        }
        
        var shines = BMPool.GetUsingItems< BlockShine >();
        foreach ( var item in shines )
        {
            BMPool.Abandon( item );
        }

        var snowflakes = BMPool.GetUsingItems< SnowFlower >();
        foreach ( var item in snowflakes )
        {
            BMPool.Abandon( item );
        }
    }

    /// <summary>
    /// Cumulative target: the sum of the first _stageNum increments, repeating the last one past
    /// the array's end. With increments [100, 200, 300], stage 5 needs 100 + 200 + 300 + 300 + 300
    /// = 1200.
    /// </summary>
    private int GetTargetScore( int _stageNum )
    {
        int ret = 0;
        for ( int i = 0; i < _stageNum; i++ )
        {
            if ( i < goalIncArray.Length )
            {
                ret += goalIncArray[ i ];
            }
            else
            {
                ret += goalIncArray[ goalIncArray.Length - 1 ];
            }
        }

        return ret;
    }

    /// <summary>
    /// Target of the previous stage; stage 1 uses its own target.
    /// </summary>
    private int GetPrevStageTargetScore()
    {
        var prevStageNum = this.StageNum - 1;
        if ( prevStageNum <= 0 )
        {
            prevStageNum = 1;
        }

        return this.GetTargetScore( prevStageNum );
    }
    
    /// <summary>
    /// In regenerating episodes, starts the grow animation of each block created in an empty cell,
    /// and reports whether any block was made.
    /// </summary>
    public bool ReGenerate()
    {
        var isRegenerate = false;
        if ( this.playMode == PlaySceneHandler.PLAY_MODE.EPISODE && this.episodePackage.isRegeneration )
        {
            var list = GetDeActivatedBlock();
            for ( int i = 0, cnt = list.Count; i < cnt; i++ )
            {
                isRegenerate = true;
                list[i].AnimationRegeneration( 0.3f );
            }
        }

        return isRegenerate;
    }

    /// <summary>
    /// Fills empty cells with random blocks, going from the top of each column down. A cage or
    /// fixed block ends the column, layered EMPTY cells are skipped, and names use the same index
    /// as Byte2Board. In episodes, EpisodeHelper.GetRegenBlock then adjusts the new blocks.
    /// </summary>
    public List< BlockControl > GetDeActivatedBlock()
    {
        var retSet = new List< BlockControl >();
        var blockIndex = 0;

        for ( int curX = 0; curX < AccessOption.CELL_X; curX++ )
        {
            for ( int curY = AccessOption.CELL_Y - 1; curY >= 0; curY-- )
            {
                blockIndex = (AccessOption.CELL_Y * curX) + curY;
                var bc = BlockControl.Get( curX, curY );
                var lbc = LayeredBlockControl.Get( curX, curY );
                
                if ( lbc != null && lbc.BlockType == LayeredBlockControl.BLOCK_TYPE.CAGE )
                {
                    break;
                }

                if ( lbc != null && lbc.BlockType == LayeredBlockControl.BLOCK_TYPE.EMPTY )
                {
                    continue;
                }

                if ( bc != null && bc.IsFixed )
                {
                    break;
                }

                // 블록이 없으면 새로 만든다.
                if ( bc == null )
                {
                    var newBcObj = BMPool.GetItem( "Block", this.transform );
                    newBcObj.name = "BLOCK_" + blockIndex;
                    bc = newBcObj.GetComponent< BlockControl >();
                    var bcNum = (byte)UnityEngine.Random.Range(1, System.Enum.GetNames( typeof(BlockControl.BLOCK_COLOR) ).Length);
                    bc.Init(curX, curY, bcNum, 0);
                    retSet.Add(bc);
                }
            }
        }

        // 목표우선 or 강제이동 있을때의 색상 or 블로커 타입(자리정보만) 세팅
        if ( retSet.Count > 0 && this.playMode == PlaySceneHandler.PLAY_MODE.EPISODE )
        {
            EpisodeHelper.GetRegenBlock( this.episodePackage.name, this.stageNum, retSet );
        }
        return retSet;
    }

    /// <summary>
    /// Builds a puzzle stage from its stored map when one exists; otherwise from its create
    /// condition, where a touch count of 0 means a random fill.
    /// </summary>
    public void NewPuzzleGame()
    {
        bound.gameObject.SetActive(false);
        var hasMapGenerated = DataContainer< Data.Root >.Data.modeData.puzzle[ this.StageNum - 1 ].mapGenerated;
        // 이미만든 스테이지
        if ( hasMapGenerated == true )
        {
            Byte2Board( DataContainer< Data.Root >.Data.modeData.puzzle[ this.StageNum - 1 ].mapData, null );
            strStage = Block2String( DataContainer< Data.Root >.Data.modeData.puzzle[ this.StageNum - 1 ].mapData );
        }
        else // 새로 만들 스테이지
        {
            byte[] blocks = null;
            Data.CreateCondition condition = this.GetCreateCondition();
            if ( condition.touch == 0 )
            {
                blocks = new byte[AccessOption.CELL_X * AccessOption.CELL_Y];
                for ( int i = 0; i < blocks.Length; i++ )
                {
                    blocks[ i ] = ( byte )Random.Range( 1, System.Enum.GetNames( typeof(BlockControl.BLOCK_COLOR) ).Length );
                }
            }
            else
            {
                blocks = Generator.Make( condition.color, condition.touch, false );
            }

            Byte2Board( blocks, null );
            strStage = Block2String( blocks );
        }
        prevFrozenStarCount = BlockControl.frozenstars.Count;
        State = BoardControl.STATE.IDLE;
    }


    /// <summary>
    /// Like the generated branch of NewPuzzleGame, but a new layout is made on every call.
    /// </summary>
    public void NewAdventureGame()
    {
        bound.gameObject.SetActive( false );

        byte[] blocks = null;
        var condition = GetCreateCondition();
        if ( condition.touch == 0 )
        {
            blocks = new byte[AccessOption.CELL_X * AccessOption.CELL_Y];
            for ( int i = 0; i < blocks.Length; i++ )
            {
                blocks[ i ] = ( byte )Random.Range( 1, System.Enum.GetNames( typeof(BlockControl.BLOCK_COLOR) ).Length );
            }
        }
        else
        {
            blocks = Generator.Make( condition.color, condition.touch, false );
        }
        strStage = Block2String(blocks);
        Byte2Board( blocks, null );

        prevFrozenStarCount = BlockControl.frozenstars.Count;
        State = BoardControl.STATE.IDLE;
    }

    private Data.CreateCondition GetCreateCondition()
    {
        return DataContainer< Data.Root >.Data.modeData.puzzle[ this.StageNum - 1 ].createCondition;
    }
    
    /// <summary>
    /// A loaded stage rebuilds its goals from the record. A new stage, or a record whose goal gives
    /// no conditions, gets EpisodeHelper's defaults.
    /// </summary>
    public void CreateClearConditionForEpisode( PlaySceneHandler.PLAY_CONDITION condition )
    {
        clearConditions.Clear();

        if ( condition == PlaySceneHandler.PLAY_CONDITION.LOAD )
        {
            var goal = this.episodePackage.record.goal;
            if ( goal != null )
            {
                CreateClearCondition( goal );
            }
        }

        if ( clearConditions.Count == 0 )
        {
            clearConditions = EpisodeHelper.GetClearCondition( this.episodePackage.num, this );
        }
    }

    /// <summary>
    /// Adds goals in a fixed order: chain goals for red, blue, yellow, purple and green, then
    /// accumulation goals in the same colour order, then score. Past four, the rest are dropped, so
    /// a goal with three chain colours, two accumulations and a score keeps the three chains and
    /// the first accumulation.
    /// </summary>
    private void CreateClearCondition( Data.Goal goal )
    {
        clearConditions.Clear();
        if ( goal.redBlock > 0 )
        {
            clearConditions.Add( new CrushChainBlock( BlockControl.BLOCK_COLOR.RED, goal.redBlock ) );
        }

        if ( goal.blueBlock > 0 )
        {
            clearConditions.Add( new CrushChainBlock( BlockControl.BLOCK_COLOR.BLUE, goal.blueBlock ) );
        }

        if ( goal.yellowBlock > 0 )
        {
            clearConditions.Add( new CrushChainBlock( BlockControl.BLOCK_COLOR.YELLOW, goal.yellowBlock ) );
        }

        if ( goal.purpleBlock > 0 )
        {
            clearConditions.Add( new CrushChainBlock( BlockControl.BLOCK_COLOR.PURPLE, goal.purpleBlock ) );
        }

        if ( goal.greenBlock > 0 )
        {
            clearConditions.Add( new CrushChainBlock( BlockControl.BLOCK_COLOR.GREEN, goal.greenBlock ) );
        }

        if ( goal.accumulationRedBlock > 0 )
        {
            clearConditions.Add( new AccumulationBlock( BlockControl.BLOCK_COLOR.RED, goal.accumulationRedBlock ) );
        }

        if ( goal.accumulationBlueBlock > 0 )
        {
            clearConditions.Add( new AccumulationBlock( BlockControl.BLOCK_COLOR.BLUE, goal.accumulationBlueBlock ) );
        }

        if ( goal.accumulationYellowBlock > 0 )
        {
            clearConditions.Add( new AccumulationBlock( BlockControl.BLOCK_COLOR.YELLOW, goal.accumulationYellowBlock ) );
        }

        if ( goal.accumulationPurpleBlock > 0 )
        {
            clearConditions.Add( new AccumulationBlock( BlockControl.BLOCK_COLOR.PURPLE, goal.accumulationPurpleBlock ) );
        }

        if ( goal.accumulationGreenBlock > 0 )
        {
            clearConditions.Add( new AccumulationBlock( BlockControl.BLOCK_COLOR.GREEN, goal.accumulationGreenBlock ) );
        }

        if ( goal.targetScore > 0 )
        {
            clearConditions.Add( new ClearScore( goal.targetScore ) );
        }

        if ( clearConditions.Count > 4 )
        {
            clearConditions.RemoveRange( 4, clearConditions.Count - 4 );
        }
    }
    
    /// <summary>
    /// Removes every block and layered piece through their logical crush calls.
    /// </summary>
    public void ResetBoard()
    {
        var remainBlocks = GetRemainBlocks();
        for ( int i = 0; i < remainBlocks.Count; i++ )
        {
            remainBlocks[ i ].LogicalCrashBlock();
        }
        
        var remainLayeredBlocks = GetRemainLayeredBlocks();
        for ( int i = 0; i < remainLayeredBlocks.Count; i++ )
        {
            remainLayeredBlocks[ i ].LogicalCrushBlock();
        }
    }

    /// <summary>
    /// Adds extra moves. In blocker and layered episodes, the moves used are reduced by the same
    /// amount and saved, the warning is refreshed, and move bombs gain that much life.
    /// </summary>
    public void TouchPlus( int count )
    {
        BMSoundHelper.Play("coin1", false, 1f);
        TouchCnt += count;

        if ( playMode == PlaySceneHandler.PLAY_MODE.EPISODE )
        {
            if ( this.episodePackage.isClearBlockerGame || this.episodePackage.isClearLayeredBlockGame )
            {
                UsedTouchCnt -= count;
                episodePackage.record.usedTouchCnt = UsedTouchCnt;
                episodePackage.SaveContext();
                Scene.SendMessage< PlaySceneHandler >( "EpisodeShowWarning" );
                BlockControl.AddLifeMoveBomb( count );
            }
        }
    }

    public void TimePlus( int count )
    {
        BMSoundHelper.Play("coin1", false, 1f);
        Timer += count;
    }

    /// <summary>
    /// Index of the last score goal in clearConditions, or -1 when there is none.
    /// </summary>
    public int GetScoreConditionIndex()
    {
        int idx = -1;
        for ( int i = 0; i < clearConditions.Count; i++ )
        {
            System.Type type = clearConditions[ i ].GetType();

            if ( typeof(ClearScore).IsAssignableFrom( type ) )
            {
                idx = i;
            }
        }

        return idx;
    }
    
    /// <summary>
    /// Counts the non-empty cells of the stage's stored map, or of the current board when no map
    /// was stored.
    /// </summary>
    public int GetStageBlockCount()
    {
        int retCnt = 0;
        var blocks = DataContainer< Data.Root >.Data.modeData.puzzle[ this.StageNum - 1 ].mapData;
        var isMapGenerated = DataContainer< Data.Root >.Data.modeData.puzzle[ this.StageNum - 1 ].mapGenerated;
        
        if ( isMapGenerated == false )
        {
            blocks = (byte[])this.Board2Byte()[0];
        }

        for ( int i = 0; i < blocks.Length; i++ )
        {
            if ( blocks[ i ] != 0 )
            {
                retCnt++;
            }
        }

        return retCnt;
    }

    /// <summary>
    /// Unpausing goes through the State setter, so it can start BecomeStable on a stable board.
    /// </summary>
    public void SetPause( bool isPause )
    {
        if ( isPause )
        {
            this.State = STATE.PAUSE;
        }
        else
        {
            this.State = STATE.IDLE;
        }
    }
    
    /// <summary>
    /// Saves the starting layout as comma strings; the layered and life strings are overwritten
    /// only when given.
    /// </summary>
    public void SaveInitBakedBlocks( byte[] blocks, byte[] layeredBlocks, byte[] lifes )
    {
        var stageBakedBlocks = Block2String(blocks);

        if ( layeredBlocks != null )
        {
            this.episodePackage.record.stageBakedLayeredBlocks = Block2String(layeredBlocks);
        }
        
        if ( lifes != null )
        {
            this.episodePackage.record.stageBakedBlockerLifes = Block2String(lifes);
        }
        
        this.episodePackage.record.stageBakedBlocks = stageBakedBlocks;
        this.episodePackage.SaveContext();
    }

    /// <summary>
    /// Joins the values with commas: {0, 3, 12} gives "0,3,12", and an empty array gives an empty
    /// string.
    /// </summary>
    public string Block2String(byte[] blocks)
    {
        string result = string.Empty;
        for (int i = 0, length = blocks.Length; i < length; ++i)
        {
            if (i == 0)
            {
                result += blocks[i];
            }
            else
            {
                result += "," + blocks[i];
            }
        }

        return result;
    }
    
    /// <summary>
    /// Shows which groups would merge into an item. It runs in episode mode only and is skipped
    /// while shining cubes change. Each group not made of items is checked once, and its blocks get
    /// an open hint for the largest item their size unlocks.
    /// </summary>
    public void SetBlockState()
    {
        if ( this.playMode != PlaySceneHandler.PLAY_MODE.EPISODE )
        {
            return;
        }

        if ( isAnimationShiningCube == true )
        {
            return;
        }

        // 아이템으로 표시
        // 블럭이 thunder를 img로 바꿔서 합체모양 알려줌.
        if ( this.episodePackage.itemLevel > 0 )
        {
            var leftBlocks = GetRemainBlocks();
            var boxedBlocks = new List< BlockControl >();
            var itemType = BlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL;
            
            for ( int i = 0; i < leftBlocks.Count; i++ )
            {
                // 아이템은 무시
                if ( leftBlocks[ i ].BlockType == BlockControl.BLOCK_TYPE.ITEM )
                {
                    continue;
                }

                // 이미 검사 했었던 블럭은 무시
                if ( boxedBlocks.Contains( leftBlocks[ i ] ) )
                {
                    continue;
                }

                var matchedBlocks = this.GetMatchedBlocks(leftBlocks[i]);
                var retSet = ( CrushBlockSet< BlockControl > )matchedBlocks[ 0 ];
                for ( int j = 0, count = retSet.Count; j < count; j++ )
                {
                    if ( boxedBlocks.Contains( retSet[ j ] ) )
                    {
                        continue;
                    }

                    boxedBlocks.Add( retSet[ j ] );
                }

                var open = true;
                // Thresholds: 9 or more at itemLevel 3 for a UFO, 7 at level 2 for a bigbang, and
                // 5 at level 1 for a star. A group of 8 at level 3 is marked bigbang.
                if ( retSet.Count >= 9 && episodePackage.itemLevel >= 3 )
                {
                    itemType = BlockControl.BLOCK_ITEM.UFO;
                }
                else if ( retSet.Count >= 7 && episodePackage.itemLevel >= 2 )
                {
                    itemType = BlockControl.BLOCK_ITEM.BIGBANG;
                }
                else if ( retSet.Count >= 5 && episodePackage.itemLevel >= 1 )
                {
                    itemType = BlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL;
                }
                else
                {
                    open = false;
                }

                for ( int j = 0, count = retSet.Count; j < count; j++ )
                {
                    retSet[ j ].SetStateSprite( open, itemType );
                }
            }
        }
    }
}
