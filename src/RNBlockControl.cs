/*
 * Turns a numeric piece code into one piece on the match board (plain colored block, penguin,
 * item, blocker or moon combination) and plays the tweens and pooled effects that move, recolor
 * and destroy it. Init decodes the code into kind, color, life and flags, then calls SetSprite to
 * draw that state; static helpers such as GetBlockType, GetBlockBlocker and GetBlockSpriteName
 * read a bare code without an instance. Pieces share the static grid blocks, which maps each cell
 * to the piece standing there, and the static lists movebombs, shiningcubes, aurorabombs,
 * frozenstars, freezers and makers, which group live pieces of one kind for board-wide passes. A
 * removal usually clears the piece's cell, sets its coordinates to -1 and hands LogicalCrashBlock
 * to an effect as its finishing callback; that callback drops the piece from the first four lists
 * and returns it to the pool. The static counter movingBlockCnt counts running move coroutines, so
 * IsAllBlockStable can tell when the board has settled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using BMCommon;

/// <summary>
/// Derives from BMRecycler, so instances come from and go back to BMPool; Reset overrides the
/// recycler hook and restores the defaults a reused piece needs before Init runs again.
/// </summary>
public class RNBlockControl : BMRecycler {

    // multi-color block types
    public const int BT_BASIC_BLOCK    = 10001;
    public const int BT_UFO             = 10002;
    public const int BT_MOVEBOMB        = 10003;
    public const int BT_SHININGCUBE     = 10004;
    public const int BT_COLORSTARDUST   = 10005;
    public const int BT_SHOOTINGSTAR    = 10006;
    public const int BT_MYSTERYHAT      = 10007;
    public const int BT_CAKE            = 10008;
    public const int BT_BEADSICECREAM   = 10009;
    public const int BT_COLOR_CAKE            = 10010;

    public tk2dSprite blockImage;           // 블럭 이미지
    public tk2dSpriteAnimator aniBlockImage;
    public tk2dSprite selected;             // 선택된 셀 이미지 (pos, selected)
    public tk2dSprite coinSprite;           // 코인 이미지
    public tk2dSprite stateSprite;          // state 이미지 (shooting star # shining cube)
    public GameObject ufoLight;             // ufo light
    public GameObject mysteryHatLight;      // 모자 위의 light
    public GameObject bombFire;          // Bomb의 불
    public BlockShine shine;
    public RNStarDustRoot starDust;
    public RNCandyJarRoot candyJar;
    public tk2dTextMesh limit;        // 무브밤, 무브오로라밤의 무브횟수
    public RNCakeRoot cake;
    public bool isLayered = false;                // layered block 경우 type구조에 만들기가 힘들어 따로 처리
    public RNBlockControl[] cakeList = new RNBlockControl[4];  // 컬러 케이크경우 4조각의 칼라 블럭으로 이루어져 거룹처럼 행동해야 되기 때문에 

    /// <summary>
    /// Countdown text colors for move bombs, indexed by ColorType - 1 for the six colors, so BLUE
    /// (1) uses index 0. The seventh entry is the neutral color that StopAnimationBomb switches the
    /// counter to.
    /// </summary>
    private Color []movebombTextColor = new Color[7]{new Color(26f/255f, 112f/255f, 208f/255f), new Color(218f/255f, 41f/255f, 67f/255f), new Color(130f/255f, 38f/255f, 213f/255f),
        new Color(255f/255f, 108f/255f, 0f/255f), new Color(10f/255f, 140f/255f, 34f/255f),new Color(220f/255f, 67f/255f, 0f/255f), new Color(109f/255f, 109f/255f, 109f/255f)};

    [SerializeField] private BLOCK_BLOCKER myBlockerType;
    [SerializeField] private int myLife;
    [SerializeField] private tk2dTextMesh myPosition;

    // handling
    public static RNBlockControl[,] blocks;              // all of blocks

    /// <summary>
    /// Registries of live pieces of one kind, so passes such as AddLifeMoveBomb, PlayBombDanger and
    /// StopAnimationAllBomb reach them without scanning the grid. Init and ChangeBlockToFrozenStar
    /// add to them; the Remove* methods and LogicalCrashBlock take pieces out of the first four.
    /// </summary>
    public static List<RNBlockControl> movebombs = new List<RNBlockControl>();            // move bomb in game
    public static List<RNBlockControl> shiningcubes = new List<RNBlockControl>();        // shining cube in game
    public static List<RNBlockControl> aurorabombs = new List<RNBlockControl>();         // aurora bomb in game
    public static List<RNBlockControl> frozenstars = new List<RNBlockControl>();         // frozen star in game
    public static List<RNBlockControl> freezers = new List<RNBlockControl>();         // freezer in game
    public static List<RNBlockControl> makers = new List<RNBlockControl>();         // ice pop maker in game

    /// <summary>
    /// Starting life for the first seven BLOCK_BLOCKER values, indexed by the enum value. Init
    /// reads it only for codes 31–34, as blockerLifes[code - 30], so code 34 (JOLLYFISH2) starts
    /// with 2 hits and code 31 (ICECREAM) with 1.
    /// </summary>
    public static int[] blockerLifes = new int[7] { 0,// NONE
                                                    1,// ICECREAM
                                                    1,// ICECREAM2
                                                    1,// JOLLYFISH1
                                                    2,// JOLLYFISH2
                                                    1,// STARDUST
                                                    1 };// MOVEBOMB


    /// <summary>
    /// Sprite names for item codes 21–29, indexed by code - 21: 21 gives shootingstar_col, 23 gives
    /// bigbang, and 24–29 give the six UFO colors in BLOCK_COLOR order (24 is blue, 29 is orange).
    /// </summary>
    private static string[] blockItemSprites = new string[9] { "shootingstar_col", "shootingstar_row", "bigbang",
                                                                "sp_ufo_b", "sp_ufo_r", "sp_ufo_p",
                                                                "sp_ufo_y", "sp_ufo_g", "sp_ufo_o" };


    // 마법모자에서 나올 수 있는 블럭 번호
    private static int[] randomBoxForMysteryHat = new int[] { 1, 2, 3, 4, 5, 6, 32,
                                                            21, 22, 24, 25, 26, 27, 28, 29, 23,
                                                            52, 53, 54, 55, 56, 57,
                                                            35,
                                                            62, 61,
                                                            40, 41, 42, 43, 44, 45 };
    

    /// <summary>
    /// Cell coordinates, with -1 meaning the piece is off the board, either fresh from the pool or
    /// being removed. The code that writes them keeps them in step with the matching blocks slot,
    /// so blocks[X, Y] == this while the piece is on the board.
    /// </summary>
    private int _x = -1;
    private int _y = -1;

    /* ### Private ### */
    private int blockNum;
    private BLOCK_TYPE blockType;           // 블럭 타입
    private BLOCK_ITEM blockItem;           // 아이템 타입
    private int colorType;                  // 색 타입
    /// <summary>
    /// Color that a mystery hat answers to. It is kept apart from colorType, which stays 0 for a
    /// hat, and CheckMeAndMyNeighborColor compares it with the color of the matched neighbor.
    /// </summary>
    private int privateColorType;                  // 색 타입
    private int coin;                       // 동전 수
    private BLOCK_BLOCKER blockBlocker;     // 블러 타입
    private BLOCK_COMBINATION blockCombination;    // 결합 타입
    private int life;                       // 제거시 필요한 수 (blocker, combination)
    private bool isFixed;                   // 블럭 교체 가능 여부
    private bool isDamagedByNeighbor;       // 인접 블럭에 의해 영향 여부

    /// <summary>
    /// Number of move coroutines in flight across all pieces. MoveTo, MoveFrom and
    /// CoMoveDownForTeleportStage each add one. The end of each coroutine, or OnDisable when
    /// isMoving is set, takes it back, and IsAllBlockStable reads zero as a settled board.
    /// </summary>
    private static int movingBlockCnt = 0;          // moving count 변수
    /// <summary>
    /// Marks that this piece holds one count in movingBlockCnt, so OnDisable can give it back when
    /// a coroutine is cut short.
    /// </summary>
    private bool isMoving = false;                  // block move animation 체크

    private Tweener hintTweener;                    // 게임 힌트 애니메이션에 쓰임
    private Tweener hintTweener2;                   // 게임 힌트 애니메이션에 쓰임
    private Tweener stardustIdleTweener;            // stardust idle animation tweener
    private Sequence bounceSeq;                     // 블럭이 떨어질때 애니메이션
    private Sequence regenerationSeq;               // 블럭이  재생성시 애니메이션
    private Sequence changeColorSeq;                // change color애니메이션에 쓰임
    private Sequence penguinIdleSeq;                // penguin idle animation
    private Sequence stardustNotMoveSeq;            // stardust not move animation
    private Sequence bombIdleSeq;                   // moving bomb idle animation
    private Sequence bombDangerSeq;                 // moving bomb danger animation

    /* ### Static ### */
    public static RNBlockControl lastMovingBlock = null;

    public static Stack<RNBlockControl> icereamOrBubbleFishStack = new Stack<RNBlockControl>();

    /// <summary>
    /// Sizes the grid CELL_X × CELL_Y and recreates the registries and the stack. Grid rule kept
    /// throughout the class: a piece on the board sits at blocks[X, Y], and a piece that has left
    /// the board has X = Y = -1 and no slot.
    /// </summary>
    static RNBlockControl() {
        blocks = new RNBlockControl[RNAccessOption.CELL_X, RNAccessOption.CELL_Y];
        movebombs = new List<RNBlockControl>();
        shiningcubes = new List<RNBlockControl>();
        aurorabombs = new List<RNBlockControl>();
        frozenstars = new List<RNBlockControl>();
        freezers = new List<RNBlockControl>();
        makers = new List<RNBlockControl>();
        lastMovingBlock = null;
        icereamOrBubbleFishStack = new Stack<RNBlockControl>();
    }

    /// <summary>
    /// Is all block stable.
    /// </summary>
    /// <value><c>true</c> if this instance is all block stable; otherwise, <c>false</c>.</value>
    public static bool IsAllBlockStable {
        // True only when no piece holds a move count. Because this is one shared counter, a single
        // unbalanced increment keeps the whole board reported as moving.
        get { return movingBlockCnt == 0; }
    }

    /// <summary>
    /// Folds a piece code into its color-family group by range. Examples: 26 (a UFO) gives BT_UFO,
    /// 112 gives BT_SHININGCUBE and 95 gives BT_COLOR_CAKE. Codes outside every range, such as 6,
    /// 35 or 60, come back unchanged, so callers compare the result with the BT_ constants to tell
    /// whether it was folded.
    /// </summary>
    public static int ConvertBlockTypeForMultiColor(int _type)
    {
        if (1 <= _type && _type <= 5)
        {
            return RNBlockControl.BT_BASIC_BLOCK;
        }
        else if (21 <= _type && _type <= 22)
        {
            return RNBlockControl.BT_SHOOTINGSTAR;
        }
        else if (24 <= _type && _type <= 29)
        {
            return RNBlockControl.BT_UFO;
        }
        else if (40 <= _type && _type <= 45)
        {
            return RNBlockControl.BT_MOVEBOMB;
        }
        else if (46 <= _type && _type <= 51 || _type == 112)
        {
            return RNBlockControl.BT_SHININGCUBE;
        }
        else if (52 <= _type && _type <= 57)
        {
            return RNBlockControl.BT_COLORSTARDUST;
        }
        else if (65 <= _type && _type <= 70)
        {
            return RNBlockControl.BT_MYSTERYHAT;
        }
        else if (71 <= _type && _type <= 74)
        {
            return RNBlockControl.BT_CAKE;
        }
        else if (80 <= _type && _type <= 85)
        {
            return RNBlockControl.BT_BEADSICECREAM;
        }
        else if (88 <= _type && _type <= 111)
        {
            return RNBlockControl.BT_COLOR_CAKE;
        }

        return _type;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so BT_UFO yields 24–29 and
    /// BT_BASIC_BLOCK yields 1–5, never 6. With isReturnBaseBlockNum the result is one below the
    /// family's first code, so base + color gives a member: for UFO, 23 + 3 = 26 (purple). Inputs
    /// that are not group codes pass through unchanged.
    /// </summary>
    public static int ConvertMultiColorTypeToBlockNum(int _type, bool isReturnBaseBlockNum = false)
    {
        if (_type == RNBlockControl.BT_BASIC_BLOCK)
        {
            return isReturnBaseBlockNum ? 0 : UnityEngine.Random.Range(1,6);
        }
        else if (_type == RNBlockControl.BT_SHOOTINGSTAR)
        {
            return isReturnBaseBlockNum ? 20 : UnityEngine.Random.Range(21, 23);
        }
        else if (_type == RNBlockControl.BT_UFO)
        {
            return isReturnBaseBlockNum ? 23 : UnityEngine.Random.Range(24, 30);
        }
        else if (_type == RNBlockControl.BT_MOVEBOMB)
        {
            return isReturnBaseBlockNum ? 39 : UnityEngine.Random.Range(40, 46);
        }
        else if (_type == RNBlockControl.BT_SHININGCUBE)
        {
            return isReturnBaseBlockNum ? 45 : UnityEngine.Random.Range(46, 52);
        }
        else if (_type == RNBlockControl.BT_COLORSTARDUST)
        {
            return isReturnBaseBlockNum ? 51 : UnityEngine.Random.Range(52, 58);
        }
        else if (_type == RNBlockControl.BT_MYSTERYHAT)
        {
            return isReturnBaseBlockNum ? 64 : UnityEngine.Random.Range(65, 71);
        }
        else if (_type == RNBlockControl.BT_CAKE)
        {
            return isReturnBaseBlockNum ? 70 : UnityEngine.Random.Range(71, 75);
        }
        else if (_type == RNBlockControl.BT_BEADSICECREAM)
        {
            return isReturnBaseBlockNum ? 79 : UnityEngine.Random.Range(80, 86);
        }
        else if (_type == BT_COLOR_CAKE)
        {
            return isReturnBaseBlockNum ? 87 : UnityEngine.Random.Range(88, 112);
        }

        return _type;
    }


    /// <summary>
    /// Get the possible multicolor blocktypes for a certain multicolor type
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    public static int[] ConvertMultiColorTypeToBlockNumArray(int _type)
    {
        // Lists the same families as ConvertMultiColorTypeToBlockNum in full, building a new array
        // on each call. A code that is not a group yields null, so callers must check before they
        // iterate.
        int[] ar_retVal = null;
        if (_type == RNBlockControl.BT_BASIC_BLOCK)
        {
            ar_retVal = new int[] {1,2,3,4,5};
             return ar_retVal;
        }
        else if (_type == RNBlockControl.BT_SHOOTINGSTAR)
        {
            ar_retVal = new int[] { 21, 22 };
            return ar_retVal;
        }
        else if (_type == RNBlockControl.BT_UFO)
        {
            ar_retVal = new int[] { 24,25,26,27,28,29 };
            return ar_retVal;
        }
        else if (_type == RNBlockControl.BT_MOVEBOMB)
        {
            ar_retVal = new int[] { 40, 41, 42, 43, 44, 45 };
            return ar_retVal;
        }
        else if (_type == RNBlockControl.BT_SHININGCUBE)
        {
            ar_retVal = new int[] { 46,47,48,49,50,51};
            return ar_retVal;
        }
        else if (_type == RNBlockControl.BT_COLORSTARDUST)
        {
            ar_retVal = new int[] { 52, 53, 54, 55, 56, 57 };
            return ar_retVal;
        }
        else if (_type == RNBlockControl.BT_MYSTERYHAT)
        {
            ar_retVal = new int[] { 65, 66, 67, 68, 69, 70 };
            return ar_retVal;
        }
        else if (_type == RNBlockControl.BT_CAKE)
        {
            ar_retVal = new int[] { 71, 72, 73, 74 };
            return ar_retVal;
        }
        else if (_type == RNBlockControl.BT_BEADSICECREAM)
        {
            ar_retVal = new int[] { 80, 81, 82, 83, 84,85 };
            return ar_retVal;
        }
        else if (_type == BT_COLOR_CAKE)
        {
            ar_retVal = new int[] { 88, 89, 90, 91, 92, 93, 94, 95, 96, 97, 98, 99, 100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111 };
            return ar_retVal;
        }
        return null;
    }


    /// <summary>
    /// Gets the block number.
    /// </summary>
    /// <value>The block number.</value>
    public int BlockNum {
        get { return blockNum; }
    }

    /// <summary>
    /// Gets the type of the block.
    /// </summary>
    /// <value>The type of the block.</value>
    public BLOCK_TYPE BlockType {
        get { return blockType; }
    }

    /// <summary>
    /// Gets the type of the block item.
    /// </summary>
    /// <value>The type of the block item.</value>
    public BLOCK_ITEM BlockItem {
        get { return blockItem; }
    }

    /// <summary>
    /// Gets the type of the color.
    /// </summary>
    /// <value>The type of the color.</value>
    public int ColorType {
        // BLOCK_COLOR value stored as an int, 0 for colorless pieces. Sprite names are built from
        // the lower-case color name or from its first letter.
        get { return colorType; }
    }



    /// <summary>
    /// Gets the type of the color.
    /// </summary>
    /// <value>The type of the color.</value>
    public int PrivateColorType {
        get { return privateColorType; }
    }

    /// <summary>
    /// Gets the coin.
    /// </summary>
    /// <value>The coin.</value>
    public int Coin {
        get { return coin; }
    }

    /// <summary>
    /// Gets the type of the block blocker.
    /// </summary>
    /// <value>The type of the block blocker.</value>
    public BLOCK_BLOCKER BlockBlocker {
        get { return blockBlocker; }
    }


    /// <summary>
    /// Gets the type of the block blocker.
    /// </summary>
    /// <value>The type of the block blocker.</value>
    public BLOCK_COMBINATION BlockCombination
    {
        get { return blockCombination; }
    }

    /// <summary>
    /// Gets the life.
    /// </summary>
    /// <value>The life.</value>
    public int Life {
        get { return life; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is fixed.
    /// </summary>
    /// <value><c>true</c> if this instance is fixed; otherwise, <c>false</c>.</value>
    public bool IsFixed {
        get { return isFixed; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is damaged by neighbor.
    /// </summary>
    /// <value><c>true</c> if this instance is damaged by neighbor; otherwise, <c>false</c>.</value>
    public bool IsDamagedByNeighbor {
        get { return isDamagedByNeighbor; }
    }

    /// <summary>
    /// Gets the x.
    /// </summary>
    /// <value>The x.</value>
    public int X {
        get { return _x; }
    }

    /// <summary>
    /// Gets the y.
    /// </summary>
    /// <value>The y.</value>
    public int Y {
        get { return _y; }
    }

    /// <summary>
    /// Starts the stardust blink loop each time the pooled object is activated. The loop ends at
    /// once unless the stardust idle tween already exists (see CoAnimationStarDustEye). Clearing
    /// isMoving keeps a reused piece from claiming a move count it never took.
    /// </summary>
    private void OnEnable() {
        StartCoroutine("CoAnimationStarDustEye");
        isMoving = false;
    }

    /// <summary>
    /// Kills every sequence and tweener this piece owns and stops its coroutines by name, so no
    /// animation keeps driving the transforms of a piece that has gone back to the pool.
    /// </summary>
    private void OnDisable() {
        if(bounceSeq != null) {
            HOTween.Kill(bounceSeq);
            bounceSeq = null;
        }

        if(regenerationSeq != null) {
            HOTween.Kill(regenerationSeq);
            regenerationSeq = null;
        }

        if(changeColorSeq != null) {
            HOTween.Kill(changeColorSeq);
            changeColorSeq = null;
        }
        if(penguinIdleSeq != null) {
            HOTween.Kill(penguinIdleSeq);
            penguinIdleSeq = null;
        }


        if(stardustIdleTweener != null) {
            stardustIdleTweener.Kill();
            stardustIdleTweener = null;
        }
        if(stardustNotMoveSeq != null) {
            HOTween.Kill(stardustNotMoveSeq);
            stardustNotMoveSeq = null;
        }

        if(bombIdleSeq != null) {
            HOTween.Kill(bombIdleSeq);
            bombIdleSeq = null;
        }

        if(blockImage != null) {
            HOTween.Kill(blockImage.transform);
        }
        StopCoroutine("CoMoveBlocksByTime");
        StopCoroutine("CoMoveBlocksByVel");
        StopCoroutine("CoAnimationStarDustEye");

        // A move coroutine that is stopped part-way never reaches its own decrement, so the count
        // it held is returned here. Without this step IsAllBlockStable would stay false for the
        // rest of the board's life.
        if(isMoving) {
            movingBlockCnt--;
            isMoving = false;
            PriveLio.Diagnostics.Debugger.Assert(movingBlockCnt >= 0, "RNBlockControl.OnDisable.MovingBlockCnt < 0");
        }

    }

    /// <summary>
    /// Hases the out range.
    /// </summary>
    /// <returns><c>true</c>, if out range was hased, <c>false</c> otherwise.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public static bool HasOutRange(int x, int y) {
        // Bounds test for the grid. With a CELL_X of 9, x = 9 is outside and x = 8 is the last
        // valid column. The off-board marker -1 is always outside.
        return (x < 0 || y < 0 || RNAccessOption.CELL_X <= x || RNAccessOption.CELL_Y <= y);
    }

    /// <summary>
    /// Get the specified x and y.
    /// </summary>
    /// <returns>The get.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public static RNBlockControl Get(int x, int y) {
        // Returns null both for coordinates outside the grid and for empty cells, so callers need
        // only one null check.
        if(HasOutRange(x, y)) return null;

        if(blocks[x, y] == null) {
            return null;
        }
        return blocks[x, y];
    }

    /// <summary>
    /// Init the specified x, y, _blockNum and _life.
    /// </summary>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <param name="_blockNum">Block number.</param>
    /// <param name="_life">Life.</param>
    public void Init(int x, int y, byte _blockNum, int _life = 0)
    {
        // Coordinates outside the grid leave the piece untouched and unregistered. Otherwise the
        // shared state is reset first, and the code ranges below then set the kind, color, life
        // and flags. _life replaces the default count only for move bombs, aurora bombs and candy
        // jars, where 0 means "use the default".
        if(HasOutRange(x, y)) return;

        isLayered = false;

        // blockNum keeps the raw code. The random shining-cube code 112 is rewritten further down
        // to a concrete color code.
        blockNum = _blockNum;
        SetColor(0);
        privateColorType = 0;
        coin = 0;
        blockBlocker = BLOCK_BLOCKER.NONE;
        isFixed = false;
        isDamagedByNeighbor = false;

        _x = x;
        _y = y;
        // Claims the cell. A piece already stored there is overwritten, not removed, so the caller
        // has to have cleared or recycled it.
        blocks[_x, _y] = this;

        transform.localPosition = GetPos(x, y);
        // Piece scale is CELL_SCALE / 1.33, the same value that Reset restores.
        transform.localScale = Vector3.one * RNAccessOption.CELL_SCALE / 1.33f;

        blockImage.transform.localScale = Vector3.one;
        blockImage.transform.localPosition = Vector3.zero;
        // Stops tweens on the image left from the piece's previous use, such as the idle wobble or
        // a hint pulse, before any new idle animation starts below.
        HOTween.Kill(blockImage.transform);

        limit.gameObject.SetActive(false);

        // Life defaults to 0; only the kinds that set it below take a counted number of hits.
        life = 0;
        // block
        if(1 <= blockNum && blockNum <= 6) {
            blockType = BLOCK_TYPE.BLOCK;
            SetColor(blockNum);
        }
        // penguin
        else if(11 <= blockNum && blockNum <= 19)
        {
            // The penguin image is moved to z = -2, and its idle animation is scheduled by name
            // after a random 0–3 s delay so that penguins don't move in step.
            blockImage.transform.localPosition = new Vector3(0, 0, -2);
            blockType = BLOCK_TYPE.PENGUIN;
            coin = 0;
            Invoke("AnimationPenguinIdle", UnityEngine.Random.Range(0.0f, 3.0f));
        }
        //item
        else if(21 <= blockNum && blockNum <= 23) {
            blockType = BLOCK_TYPE.ITEM;
            // Item kind is code - 20: 21 gives SHOOTINGSTAR_COL, 22 gives SHOOTINGSTAR_ROW and 23
            // gives BIGBANG.
            blockItem = (BLOCK_ITEM)(blockNum - 20);
        }
        //ufo
        else if(24 <= blockNum && blockNum <= 29) {
            blockType = BLOCK_TYPE.ITEM;
            blockItem = BLOCK_ITEM.UFO;

            ufoLight.SetActive(true);
            // UFO color is code - 23, so 24 is BLUE and 29 is ORANGE.
            SetColor(blockNum - 23);
        }
        // blocker
        else if (31 <= blockNum && blockNum <= 34)
        {
            blockType = BLOCK_TYPE.BLOCKER;
            // Codes 31–34 map straight onto BLOCK_BLOCKER values 1–4 (31 is ICECREAM, 34 is
            // JOLLYFISH2) and take their life from blockerLifes.
            int t = blockNum - 30;
            blockBlocker = (BLOCK_BLOCKER)t;
            life = blockerLifes[t];
            isDamagedByNeighbor = true;
        }
        else if (35 <= blockNum && blockNum <= 39)
        {
            blockType = BLOCK_TYPE.BLOCKER;
            blockBlocker = BLOCK_BLOCKER.STARDUST;
            // Plain stardust carries its stack height in the code: 35 gives life 1, up to 39
            // giving life 5. DestroyBlocker lowers life and blockNum together while the stack
            // shrinks.
            life = blockNum - 34;
            isFixed = true;
            isDamagedByNeighbor = true;

            AnimationStardustIdle();
        }
        else if(40 <= blockNum && blockNum <= 45) {
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.MOVEBOMB;

            // A nonzero _life restores a saved countdown. Init(x, y, 42, 7) gives a purple bomb
            // showing 7, while _life 0 gives 15.
            if (_life == 0) {
                life = 15;
            } else {
                life = _life;
            }
            SetColor(blockNum - 39);

            limit.gameObject.SetActive(true);
            // ColorType - 1 picks the counter color: code 42 gives color 3, which reads
            // movebombTextColor[2].
            limit.color =  movebombTextColor[ColorType-1];
            // The counter is parented back to the piece because PlayBombDangerAnimation may have
            // moved it under the image during the piece's previous use.
            limit.gameObject.transform.parent = transform;
            SetLimit();
            // At spawn isInit only hides the fuse fire, with no ticking sound and no danger pulse.
            SetBombStatus(true, false);

            movebombs.Add(this);
            // The random 0–3 s delay keeps bombs from wobbling in step.
            Invoke("AnimationBombIdle", UnityEngine.Random.Range(0.0f, 3.0f));
        }
        else if ((46 <= blockNum && blockNum <= 51) || blockNum == 112)
        {
            // normal or special shining cube
            if (blockNum != 112)
            {
                SetColor(blockNum - 45);
            }
            else
            {
                // Code 112 becomes a shining cube of a random color from the board's regen
                // palette. blockNum is rewritten to the plain cube code so that later code (sprite
                // names, ChangeShiningCubeColor's alive counts) sees 46–51. For example, color 4
                // gives blockNum 49.
                int color = RNBoardControl.Instance.regenColors[UnityEngine.Random.Range(0, RNBoardControl.Instance.regenColors.Length)];
                SetColor(color);
                blockNum = color + 45;
            }
                        
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.SHININGCUBE;
            life = 1;

            shiningcubes.Add(this);
        }
        else if(52 <= blockNum && blockNum <= 57) {
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.STARDUST;
            life = 1;
            isFixed = true;
            isDamagedByNeighbor = true;
            SetColor(blockNum - 51);

            AnimationStardustIdle();
        }
        else if(58 <= blockNum && blockNum <= 59) {
            blockType = RNBlockControl.BLOCK_TYPE.COMBINATION;
            blockCombination = RNBlockControl.BLOCK_COMBINATION.MOON;
            // Moon life is code - 57: 58 gives 1 and 59 gives 2. SetSprite shows moon5 for life 1
            // and moon1 otherwise.
            life = blockNum - 57;
        }
        else if(blockNum == 60) {
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.AURORABOMB;


            if (_life == 0) {
                life = 15;
            } else {
                life = _life;
            }

            limit.gameObject.SetActive(true);
            limit.color = new Color(49f / 255f, 50f / 255f, 50f / 255f);
            SetBombStatus(true, true);

            aurorabombs.Add(this);

            // The aurora bomb is drawn by the sprite animator, and blockImage is hidden. That is
            // why PlayBombDangerAnimation pulses the animator object when isAurora is true.
            aniBlockImage.Play("aurora");
            aniBlockImage.gameObject.SetActive(true);
            blockImage.gameObject.SetActive(false);
            isDamagedByNeighbor = true;

            Invoke("AnimationBombIdle", UnityEngine.Random.Range(0.0f, 3.0f));
            limit.gameObject.transform.parent = transform;
            SetLimit();

        }
        else if(blockNum == 61) {
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.FROZENSTAR;
            life = 1;
            isFixed = true;

            frozenstars.Add(this);
            isDamagedByNeighbor = true;
        }
        else if(blockNum == 62)
        {
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.GINGERMAN;
            life = 1;
        }
        else if(63 <= blockNum && blockNum <= 64)
        {
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.CANDYJAR;



            if (_life == 0) {
                // Default candy jar life is code - 58: 63 gives 5 and 64 gives 6.
                life = blockNum - 58;
            } else {
                life = _life;
            }

            isFixed = true;
            isDamagedByNeighbor = true;
        }
        else if(65 <= blockNum && blockNum <= 70) {
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.MYSTERYHAT;
            life = 1;
            isDamagedByNeighbor = true;

            // The hat's color goes into privateColorType (65 gives 1, 70 gives 6), and colorType
            // stays 0 from the reset above.
            privateColorType = blockNum - 64;
            mysteryHatLight.SetActive(true);
        }
        else if(71 <= blockNum && blockNum <= 74)
        {
            blockImage.gameObject.SetActive(false);
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.CAKE;
            // A cake starts at 8. DestroyBlocker overwrites life with whatever breakCakePiece
            // reports.
            life = 8;
            isDamagedByNeighbor = true;
            isFixed = true;
            cake.gameObject.SetActive(true);
        }
        else if (blockNum == 75)
        {
            blockImage.gameObject.SetActive(true);
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.GINGERMAN_WHITE;
            // A white gingerman takes two crashes. The first one turns it into a plain gingerman
            // (code 62) in the same cell (see CrashBlockerByForce).
            life = 2;
            isDamagedByNeighbor = false;
            isFixed = false;
        }
        else if (blockNum == 76)
        {
            blockImage.gameObject.SetActive(true);
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.FREEZER;
            isDamagedByNeighbor = false;
            // No life is set, so a freezer keeps the default of 0.
            isFixed = true;

            freezers.Add(this);
        }
        else if (blockNum == 77)
        {
            blockImage.gameObject.SetActive(true);
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.POPCORN;
            isDamagedByNeighbor = true;
            isFixed = true;
        }
        else if (blockNum == 78)
        {
            blockImage.gameObject.SetActive(true);
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.JOLLYFISH3;
            life = 3;
            isDamagedByNeighbor = true;
        }
        else if (blockNum == 79)
        {
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.STARDUST_DARK;
            isFixed = true;
            isDamagedByNeighbor = false;
            AnimationStardustIdle();
        }
        else if (80 <= blockNum && blockNum <= 85)
        {
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.BEADS_ICECREAM;
            life = 1;
            isFixed = false;
            isDamagedByNeighbor = true;
            SetColor(blockNum - 79);
        }
        else if ((blockNum == 86) || (blockNum == 87))
        {
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            if (blockNum == 86) {
                blockBlocker = RNBlockControl.BLOCK_BLOCKER.ICEPOP_MAKER;
            } else {
                blockBlocker = RNBlockControl.BLOCK_BLOCKER.BUBBLEFISH;
            }
            life = 3;
            isFixed = true;
            isDamagedByNeighbor = true;
            // Both makers share the makers list and a three-step countdown starting at life 3.
            // Hits lower it, and CountdownIcePopMakerAndBubbleFish reads it.
            makers.Add(this);
        }
        else if (88 <= blockNum && blockNum <= 111)
        {
            blockImage.gameObject.SetActive(false);
            blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
            blockBlocker = RNBlockControl.BLOCK_BLOCKER.COLOR_CAKE;
            life = 8;
            isDamagedByNeighbor = true;
            isFixed = true;
            cake.gameObject.SetActive(true);
            // Codes 88–111 are six colors of four pieces each, and each run of four shares a
            // color: 90 is BLUE, 101 is YELLOW and 111 falls to the final ORANGE branch.
            if (88 <= blockNum && blockNum <= 91)
            {
                SetColor((int)RNBlockControl.BLOCK_COLOR.BLUE);
            }
            else if (92 <= blockNum && blockNum <= 95)
            {
                SetColor((int)RNBlockControl.BLOCK_COLOR.RED);
            }
            else if (96 <= blockNum && blockNum <= 99)
            {
                SetColor((int)RNBlockControl.BLOCK_COLOR.PURPLE);
            }
            else if (100 <= blockNum && blockNum <= 103)
            {
                SetColor((int)RNBlockControl.BLOCK_COLOR.YELLOW);
            }
            else if (104 <= blockNum && blockNum <= 107)
            {
                SetColor((int)RNBlockControl.BLOCK_COLOR.GREEN);
            }
            else 
            {
                SetColor((int)RNBlockControl.BLOCK_COLOR.ORANGE);
            }
        }
        else {
            blockType = BLOCK_TYPE.NONE;

            // Unknown codes (0, 7–10, 20, 30, 113 and above) log an error but still reach
            // SetSprite, which then draws the lower-case name of BLOCK_TYPE.NONE.
            Debug.LogError("BLOCK_TYPE.NONE");
        }

        // SetSprite runs last because it reads the kind, color and life set above.
        SetSprite();
    }

    /// <summary>
    /// Sets the color.
    /// </summary>
    /// <param name="color">Color.</param>
    public void SetColor(int color) {
        // Only stores the value; the picture changes on the next SetSprite.
        colorType = color;
    }

    /// <summary>
    /// Sets the sprite.
    /// </summary>
    public void SetSprite() {
        // Redraws from the current state alone. It can therefore be called again after any change
        // of color, life or kind, and is used by Invoke and by tween callbacks.
        string spriteName = string.Empty;

        // block
        if(blockType == BLOCK_TYPE.BLOCK) {
            // Plain blocks get their picture from SetStateSprite: a body named after the color
            // plus a star overlay.
            SetStateSprite(false, BLOCK_ITEM.NONE);
        }
        // penguin
        else if(blockType == BLOCK_TYPE.PENGUIN)
        {
            spriteName = "RN_block_penguin";

            stateSprite.gameObject.SetActive(false);
            blockImage.spriteName = spriteName;
        }
        // item
        else if(blockType == BLOCK_TYPE.ITEM) {
            // Items index blockItemSprites with code - 21, so a UFO with code 26 draws sp_ufo_p
            // (index 5), matching its purple color.
            spriteName = blockItemSprites[blockNum - 21];

            stateSprite.gameObject.SetActive(false);
            blockImage.spriteName = spriteName.ToLower();
        }
        // blocker
        else if(blockType == BLOCK_TYPE.BLOCKER)
        {
            // Default blocker picture is the enum name in lower case (ICECREAM gives icecream),
            // used by the final else.
            spriteName = blockBlocker.ToString();

            stateSprite.gameObject.SetActive(false);

            if(blockBlocker == BLOCK_BLOCKER.MOVEBOMB) {
                string lowerStr = ((RNBlockControl.BLOCK_COLOR)ColorType).ToString().ToLower();
                // Move bomb sprites end in the first letter of the color name: PURPLE gives
                // movebomb_p.
                blockImage.spriteName = "movebomb_" + lowerStr[0];
            }
            else if(blockBlocker == BLOCK_BLOCKER.SHININGCUBE) {
                SetStateSprite(false, BLOCK_ITEM.NONE);
            }
            else if(blockBlocker == BLOCK_BLOCKER.STARDUST) {
                string strColor;
                // Colorless stacked stardust draws the lower-case enum name and hands white to the
                // stack root. Colored stardust (codes 52–57) draws stardust_<color> and hands that
                // color name over instead.
                if(ColorType == 0)
                {
                    strColor = "white";
                    blockImage.spriteName = spriteName.ToLower();
                }
                else
                { 
                    strColor = ((RNBlockControl.BLOCK_COLOR)ColorType).ToString().ToLower();
                    blockImage.spriteName = "stardust_" + strColor;
                }
                starDust.Init(life, ColorType, strColor);
            }
            else if(blockBlocker == BLOCK_BLOCKER.AURORABOMB) {
                blockImage.spriteName = "aurora_00";
            }
            else if(blockBlocker == BLOCK_BLOCKER.FROZENSTAR) {
                blockImage.spriteName = "ice_00";
            }
            else if(blockBlocker == BLOCK_BLOCKER.GINGERMAN) {
                blockImage.spriteName = "block_ginger";
            }
            else if(blockBlocker == BLOCK_BLOCKER.GINGERMAN_WHITE)
            {
                blockImage.spriteName = "block_ginger_white";
            }
            else if(blockBlocker == BLOCK_BLOCKER.CANDYJAR) {
                candyJar.Init(life);
            }
            else if(blockBlocker == BLOCK_BLOCKER.MYSTERYHAT) {
                // Hats take their letter from privateColorType, because colorType is 0 for them.
                string lowerStr = ((RNBlockControl.BLOCK_COLOR)PrivateColorType).ToString().ToLower();
                blockImage.spriteName = "block_hat_" + lowerStr[0];
            }
            else if(blockBlocker == BLOCK_BLOCKER.CAKE) {
                // A plain cake gets no color string. The color cake branch below passes the first
                // letter of its color, such as "b".
                cake.Init(blockNum, null);
            }
            else if(blockBlocker == BLOCK_BLOCKER.FREEZER)
            {
                blockImage.spriteName = "freezer";
            }
            else if(blockBlocker == BLOCK_BLOCKER.POPCORN)
            {
                blockImage.spriteName = "popcorn_case";
            }
            else if(blockBlocker == BLOCK_BLOCKER.JOLLYFISH3)
            {
                blockImage.spriteName = "jollyfish3";
            }
            else if(blockBlocker == BLOCK_BLOCKER.STARDUST_DARK)
            {
                blockImage.spriteName = "stardust_dark";
            }
            else if (blockBlocker == BLOCK_BLOCKER.BEADS_ICECREAM)
            {
                string lowerStr = ((BLOCK_COLOR)ColorType).ToString().ToLower();
                blockImage.spriteName = "beads_icecream_" + lowerStr[0];
            }
            else if ((blockBlocker == BLOCK_BLOCKER.ICEPOP_MAKER))
            {
                blockImage.spriteName = "icepopmaker_0";
            }
            else if ((blockBlocker == BLOCK_BLOCKER.BUBBLEFISH))
            {
                blockImage.spriteName = "bubblefish_0";
            }
            else if (blockBlocker == BLOCK_BLOCKER.COLOR_CAKE)
            {
                var lowerStr = ((BLOCK_COLOR)ColorType).ToString().ToLower();
                cake.Init(blockNum, lowerStr[0].ToString());
            }
            else
            {
                blockImage.spriteName = spriteName.ToLower();
            }
        }
        // combination
        else if(blockType == BLOCK_TYPE.COMBINATION) {
            if(blockCombination == BLOCK_COMBINATION.MOON) {
                // Moon picture depends only on life: one step left shows the half moon, and
                // anything else shows the starting moon.
                if(life == 1)
                    spriteName = "moon5";
                else
                    spriteName = "moon1";

                stateSprite.gameObject.SetActive(false);
                blockImage.spriteName = spriteName;
            }
        }
        // none
        else {
            // Reached for BLOCK_TYPE.NONE, so it draws "none".
            spriteName = BlockType.ToString();
            stateSprite.gameObject.SetActive(false);
            blockImage.spriteName = spriteName.ToLower();
        }
    }

    /// <summary>
    /// Gets the block sprite name.
    /// </summary>
    /// <returns>The block sprite name.</returns>
    /// <param name="blockNum">Block number.</param>
    public static string[] GetSpriteNameOfMultiColorBlocker(int blockNum)
    {
        // Picture for a whole color family: name[0] is the sprite and name[1] a modifier, here a
        // rotation tag for shooting stars. Families not listed, including BT_BASIC_BLOCK and
        // BT_UFO, leave both entries null, unlike GetBlockSpriteName, which starts from empty
        // strings.
        int blockType = ConvertBlockTypeForMultiColor(blockNum);

        string[] name = new string[2];
        if (blockType == BT_COLORSTARDUST)
        {
            name[0] = "stardust_color";
            name[1] = string.Empty;
        }
        else if (blockType == BT_MYSTERYHAT)
        {
            name[0] = "block_hat_m";
            name[1] = string.Empty;
        }
        else if (blockType == BT_SHOOTINGSTAR)
        {
            name[0] = "shootingstar_col";
            name[1] = "rotate_45_degree";
        }
        else if (blockType == BT_CAKE)
        {
            name[0] = "cake_piece";
            name[1] = string.Empty;
        }
        else if (blockType == BT_BEADSICECREAM)
        {
            name[0] = "beads_icecream";
            name[1] = string.Empty;
        }
        else if (blockType == BT_COLOR_CAKE)
        {
            name[0] = "cake_piece_color";
            name[1] = string.Empty;
        }


        return name;
    }


    /// <summary>
    /// Static counterpart of SetSprite for a bare code: name[0] is the main sprite and name[1] an
    /// overlay or empty. Examples: code 2 gives { red, star_r }, and code 47 gives { red, shining_r
    /// }. The goal fly-in effects pass this pair to GainedMission.PlayBlocker.
    /// </summary>
    public static string[] GetBlockSpriteName(int blockNum) {

        BLOCK_TYPE blockType = GetBlockType(blockNum);
        string[] name = new string[2] { string.Empty, string.Empty };

        // block
        if(blockType == BLOCK_TYPE.BLOCK) {
            string lowerStr = ((RNBlockControl.BLOCK_COLOR)blockNum).ToString().ToLower();
            name[0] = lowerStr;
            name[1] = "star_" + lowerStr[0];
        }
        // penguin
        else if(blockType == BLOCK_TYPE.PENGUIN)
        {
            name[0] = "RN_block_penguin";
            name[1] = string.Empty;
        }
        // item
        else if(blockType == BLOCK_TYPE.ITEM) {
            name[0] = blockItemSprites[blockNum - 21];
            name[1] = string.Empty;
        }
        // blocker
        else if(blockType == BLOCK_TYPE.BLOCKER) {
            RNBlockControl.BLOCK_BLOCKER bbType = GetBlockBlocker(blockNum);
            if(bbType == BLOCK_BLOCKER.MOVEBOMB)
            {
                string lowerStr = ((RNBlockControl.BLOCK_COLOR)(blockNum - 39)).ToString().ToLower();
                name[0] = "movebomb_" + lowerStr[0];
                name[1] = string.Empty;
            }
            else if(bbType == BLOCK_BLOCKER.SHININGCUBE) {
                string lowerStr = ((RNBlockControl.BLOCK_COLOR)(blockNum - 45)).ToString().ToLower();
                name[0] = lowerStr;
                name[1] = "shining_" + lowerStr[0];
            }
            else if(52 <= blockNum && blockNum <= 57) {
                name[0] = "stardust_color";
                name[1] = string.Empty;
            }
            else if(bbType == BLOCK_BLOCKER.AURORABOMB) {
                name[0] = "aurora_00";
                name[1] = string.Empty;
            }
            else if(bbType == BLOCK_BLOCKER.FROZENSTAR) {
                name[0] = "ice_00";
                name[1] = string.Empty;
            }
            else if(bbType == BLOCK_BLOCKER.GINGERMAN) {
                name[0] = "block_ginger";
                name[1] = string.Empty;
            }
            else if (bbType == BLOCK_BLOCKER.GINGERMAN_WHITE)
            {
                name[0] = "block_ginger_white";
                name[1] = string.Empty;
            }
            else if(bbType == BLOCK_BLOCKER.CANDYJAR) {
                name[0] = (blockNum == 64) ? "block_candyjar_icon" : "block_candyjar_icon5";
                name[1] = string.Empty;
            }
            else if(bbType == BLOCK_BLOCKER.MYSTERYHAT) {
                string lowerStr = ((RNBlockControl.BLOCK_COLOR)(blockNum - 64)).ToString().ToLower();
                name[0] = "block_hat_" + lowerStr[0];
                name[1] = string.Empty;
            }
            else if(bbType == BLOCK_BLOCKER.CAKE) {
                name[0] = "cake_piece";
                name[1] = string.Empty;
            }
            else if (bbType == BLOCK_BLOCKER.POPCORN)
            {
                name[0] = "popcorn";
                name[1] = string.Empty;
            }
            else if (bbType == BLOCK_BLOCKER.STARDUST_DARK)
            {
                name[0] = "stardust_dark";
                name[1] = string.Empty;
            }
            else if (bbType == BLOCK_BLOCKER.BEADS_ICECREAM)
            {
                string lowerStr = ((RNBlockControl.BLOCK_COLOR)(blockNum - 79)).ToString().ToLower();
                name[0] = "beads_icecream_" + lowerStr[0];
                name[1] = string.Empty;
            }
            else if ((bbType == BLOCK_BLOCKER.ICEPOP_MAKER))
            {
                name[0] = "icepopmaker_0";
                name[1] = string.Empty;
            }
            else if ((bbType == BLOCK_BLOCKER.BUBBLEFISH))
            {
                name[0] = "bubblefish_0";
                name[1] = string.Empty;
            }
            else if (bbType == BLOCK_BLOCKER.COLOR_CAKE)
            {
                // Same four-per-color runs as in Init, so 97 gives cake_piece_p.
                if (88 <= blockNum && blockNum <= 91)
                {
                    name[0] = "cake_piece_b";
                }
                else if (92 <= blockNum && blockNum <= 95)
                {
                    name[0] = "cake_piece_r";
                }
                else if (96 <= blockNum && blockNum <= 99)
                {
                    name[0] = "cake_piece_p";
                }
                else if (100 <= blockNum && blockNum <= 103)
                {
                    name[0] = "cake_piece_y";
                }
                else if (104 <= blockNum && blockNum <= 107)
                {
                    name[0] = "cake_piece_g";
                }
                else
                {
                    name[0] = "cake_piece_o";
                }
                name[1] = string.Empty;
            }
            else {
                // Kinds without their own branch, such as ICECREAM, JOLLYFISH1–3 and FREEZER, use
                // the lower-case enum name, for example jollyfish3.
                name[0] = bbType.ToString().ToLower();
                name[1] = string.Empty;
            }
        }
        // combination
        else if(blockType == BLOCK_TYPE.COMBINATION) {
            RNBlockControl.BLOCK_COMBINATION bcType = GetBlockCombination(blockNum);
            if(bcType == BLOCK_COMBINATION.MOON)
            {
                // Any moon code, 58 or 59, gets the full-moon picture here, while SetSprite on a
                // live piece shows moon1 or moon5.
                name[0] = "moon9"; // first full moon
                name[1] = string.Empty;
            }
        }
        return name;
    }

    /// <summary>
    /// 빨강브럭과 주변블럭이 대신 터질 때 점수만 획득하고 제거만 하는 불록을 갈색으로 만든다.
    /// </summary>
    public void SetGraySprite() {
        // Move bombs are left as they are. Other pieces show a gray body with a gray star or
        // shining overlay for one second. The Invoke of SetSprite then redraws from the unchanged
        // state, so the real picture comes back.
        if(this.BlockBlocker == RNBlockControl.BLOCK_BLOCKER.MOVEBOMB) return;
        blockImage.spriteName = "gray";
        stateSprite.gameObject.SetActive(true);
        if(this.BlockType == BLOCK_TYPE.BLOCKER && this.BlockBlocker == BLOCK_BLOCKER.SHININGCUBE) {
            stateSprite.spriteName = "shining_gr";
        }
        else {
            string lowerStr = ((RNBlockControl.BLOCK_COLOR)ColorType).ToString().ToLower();
            stateSprite.spriteName = "star_gr_" + lowerStr[0];
        }

        this.Invoke("SetSprite", 1.00f);
    }

    /// <summary>
    /// Sets the state sprite.
    /// </summary>
    /// <param name="isItem">If set to <c>true</c> is item.</param>
    /// <param name="_blockItem">Block item.</param>
    public void SetStateSprite(bool isItem, BLOCK_ITEM _blockItem) {
        // Only plain blocks and shining cubes get an overlay; for other kinds spriteName stays
        // empty and nothing changes. When it applies, the overlay gets the color letter and the
        // body the color name. A RED block without an item gives overlay star_r and body red; with
        // SHOOTINGSTAR_ROW the overlay is shootingstar_r.
        string spriteName = string.Empty;

        // block
        if(blockType == BLOCK_TYPE.BLOCK) {
            if(isItem) {
                if(_blockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_COL ||
                   _blockItem == RNBlockControl.BLOCK_ITEM.SHOOTINGSTAR_ROW)
                    spriteName = "shootingstar";
                else
                    spriteName = _blockItem.ToString().ToLower();
            }
            else {
                spriteName = "star";
            }
        }
        // blocker
        else if(blockType == BLOCK_TYPE.BLOCKER) {
            if(blockBlocker == RNBlockControl.BLOCK_BLOCKER.SHININGCUBE) {
                spriteName = "shining";
            }
        }

        if(spriteName != string.Empty) {
            stateSprite.gameObject.SetActive(true);
            string lowerStr = ((RNBlockControl.BLOCK_COLOR)ColorType).ToString().ToLower();
            spriteName += "_" + lowerStr[0];
            stateSprite.spriteName = spriteName;
            blockImage.spriteName = lowerStr;
        }
    }

    /// <summary>
    /// Sets Limited Move Count
    /// </summary>
    public void SetLimit() {
        // Commit makes tk2dTextMesh apply the new text.
        limit.text = life.ToString();
        limit.Commit();
    }

    /// <summary>
    /// Gets the block blocker.
    /// </summary>
    /// <returns>The block blocker.</returns>
    /// <param name="_strBlockNum">string Block number.</param>
    public static RNBlockControl.BLOCK_BLOCKER GetBlockBlocker(string _strBlockNum)
    {
        // Convert.ToInt32 throws on text that is not a number, and a null string gives 0, which
        // maps to NONE.
        int intBlockNum = Convert.ToInt32(_strBlockNum);
        return GetBlockBlocker(intBlockNum);
    }

    /// <summary>
    /// Gets the block blocker.
    /// </summary>
    /// <returns>The block blocker.</returns>
    /// <param name="_blockNum">Block number.</param>
    public static RNBlockControl.BLOCK_BLOCKER GetBlockBlocker(int _blockNum) {
        // Maps a bare code to its blocker kind. Code 112, the moon codes 58–59 and all non-blocker
        // codes give NONE, so this does not cover every code that Init turns into a blocker.
        RNBlockControl.BLOCK_BLOCKER blocker = BLOCK_BLOCKER.NONE;
        if(_blockNum == 31) {
            blocker = BLOCK_BLOCKER.ICECREAM;
        }
        else if(_blockNum == 32) {
            blocker = BLOCK_BLOCKER.ICECREAM2;
        }
        else if(_blockNum == 33) {
            blocker = BLOCK_BLOCKER.JOLLYFISH1;
        }
        else if(_blockNum == 34) {
            blocker = BLOCK_BLOCKER.JOLLYFISH2;
        }
        else if(35 <= _blockNum && _blockNum <= 39) {
            blocker = BLOCK_BLOCKER.STARDUST;
        }
        else if(40 <= _blockNum && _blockNum <= 45) {
            blocker = BLOCK_BLOCKER.MOVEBOMB;
        }
        else if(46 <= _blockNum && _blockNum <= 51) {
            blocker = BLOCK_BLOCKER.SHININGCUBE;
        }
        else if(52 <= _blockNum && _blockNum <= 57) {
            blocker = BLOCK_BLOCKER.STARDUST;
        }
        else if(_blockNum == 60) {
            blocker = BLOCK_BLOCKER.AURORABOMB;
        }
        else if(_blockNum == 61) {
            blocker = BLOCK_BLOCKER.FROZENSTAR;
        }
        else if(_blockNum == 62) {
            blocker = BLOCK_BLOCKER.GINGERMAN;
        }
        else if (63 <= _blockNum && _blockNum <= 64) {
            blocker = BLOCK_BLOCKER.CANDYJAR;
        }
        else if(65 <= _blockNum && _blockNum <= 70) {
            blocker = BLOCK_BLOCKER.MYSTERYHAT;
        }
        else if(71 <= _blockNum && _blockNum <= 74) {
            blocker = BLOCK_BLOCKER.CAKE;
        }
        else if (_blockNum == 75)
        {
            blocker = BLOCK_BLOCKER.GINGERMAN_WHITE;
        }
        else if (_blockNum == 76)
        {
            blocker = BLOCK_BLOCKER.FREEZER;
        }
        else if (_blockNum == 77)
        {
            blocker = BLOCK_BLOCKER.POPCORN;
        }
        else if (_blockNum == 78)
        {
            blocker = BLOCK_BLOCKER.JOLLYFISH3;
        }
        else if (_blockNum == 79)
        {
            blocker = BLOCK_BLOCKER.STARDUST_DARK;
        }
        else if (80 <= _blockNum && _blockNum <= 85)
        {
            blocker = BLOCK_BLOCKER.BEADS_ICECREAM;
        }
        else if (_blockNum == 86)
        {
            blocker = BLOCK_BLOCKER.ICEPOP_MAKER;
        }
        else if (_blockNum == 87)
        {
            blocker = BLOCK_BLOCKER.BUBBLEFISH;
        }
        else if (88 <= _blockNum && _blockNum <= 111)
        {
            blocker = BLOCK_BLOCKER.COLOR_CAKE;
        }
        else {
            blocker = BLOCK_BLOCKER.NONE;
        }

        return blocker;
    }

    /// <summary>
    /// Gets the type of the block.
    /// </summary>
    /// <returns>The block type.</returns>
    /// <param name="_blockNum">Block number.</param>
    public static RNBlockControl.BLOCK_TYPE GetBlockType(int _blockNum) {
        // Ranges: 1–6 BLOCK, 7 BLOCKER, 11–19 PENGUIN, 21–29 ITEM, 31–57 and 60–111 BLOCKER, 58–59
        // COMBINATION, and everything else NONE, so 30 and 112 give NONE.
        RNBlockControl.BLOCK_TYPE type = RNBlockControl.BLOCK_TYPE.NONE;
        if(1 <= _blockNum && _blockNum <= 6) {
            type = RNBlockControl.BLOCK_TYPE.BLOCK;
        }
        else if(_blockNum == 7) {
            type = RNBlockControl.BLOCK_TYPE.BLOCKER;
        }
        else if(11 <= _blockNum && _blockNum <= 19) {
            type = RNBlockControl.BLOCK_TYPE.PENGUIN;
        }
        else if(21 <= _blockNum && _blockNum <= 29) {
            type = RNBlockControl.BLOCK_TYPE.ITEM;
        }
        else if(31 <= _blockNum && _blockNum <= 57) {
            type = RNBlockControl.BLOCK_TYPE.BLOCKER;
        }
        else if(58 <= _blockNum && _blockNum <= 59) {
            type = RNBlockControl.BLOCK_TYPE.COMBINATION;
        }
        else if (60 <= _blockNum && _blockNum <= 111)
        {
            type = RNBlockControl.BLOCK_TYPE.BLOCKER;
        }

        return type;
    }

    /// <summary>
    /// Gets the block combination.
    /// </summary>
    /// <returns>The block combination.</returns>
    /// <param name="_blockNum">Block number.</param>
    public static RNBlockControl.BLOCK_COMBINATION GetBlockCombination(int _blockNum) {
        RNBlockControl.BLOCK_COMBINATION combi = RNBlockControl.BLOCK_COMBINATION.NONE;
        if(58 <= _blockNum && _blockNum <= 59) {
            combi = RNBlockControl.BLOCK_COMBINATION.MOON;
        }
        return combi;
    }

    /// <summary>
    /// Gets the position from coordinate x and y.
    /// </summary>
    /// <returns>The position.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public static Vector3 GetPos(float x, float y) {
        // Cell centers sit half a cell to the right of x: with a CELL_SCALE of s, cell (2, 3) maps
        // to (2.5s, 3s, 0). The float parameters allow positions between cells.
        return new Vector3(x + 0.5f, y) * RNAccessOption.CELL_SCALE;
    }

    /// <summary>
    /// Set only the specified nx and ny.
    /// </summary>
    /// <param name="nx">Nx.</param>
    /// <param name="ny">Ny.</param>
    private void Set(int nx, int ny) {
        // Moves this piece's grid entry by clearing the old slot and then claiming the new one.
        // Whatever stood in the target slot is overwritten, so callers must have emptied it first.
        PriveLio.Diagnostics.Debugger.Assert(!HasOutRange(nx, ny), "Block position out of range : " + nx + "," + ny);

        if(_x == 0 && _y == 1) {
            Debug.Log("--- devuser :: RNBlockControl.Set");
        }
        if(nx != _x || ny != _y) {
            blocks[_x, _y] = null;

            _x = nx;
            _y = ny;
            blocks[_x, _y] = this;
        }
    }

    public void DestroyPenguin(GameObject target = null)
    {
        // Penguin removal. Crash, AnimationShootingStar and AnimationItem all return early for
        // penguins, which leaves this method to take them off the board. The cell is vacated at
        // once, and the cloud effect calls LogicalCrashBlock when it finishes.
        if (HasOutRange(X, Y)) return;
        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);
        blocks[X, Y] = null;
        _x = -1;
        _y = -1;
        GetComponent<Collider>().enabled = false;

        if(selected.gameObject.activeSelf) {
            Select(false);
        }
        blockImage.gameObject.SetActive(false);

        // The effect is taken from the pool under the same parent, so this piece's local position
        // places it over the cell.
        RNBlockCrash at = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        at.Init(transform.localPosition);
        coinSprite.gameObject.SetActive(false);
        at.PlayCloud(LogicalCrashBlock);

        PlayGainedMission(target);
    }

    /// <summary>
    /// Animations the shooting star.
    /// </summary>
    /// <param name="isBig">If set to <c>true</c> is big.</param>
    /// <param name="isCross">If set to <c>true</c> is cross.</param>
    /// <param name="isMinAniTime">If set to <c>true</c> is minimum animaton time.</param>
    public void AnimationShootingStar(bool isBig, bool isCross, bool isMinAniTime, GameObject target = null)
    {
        // Off-board pieces and penguins are ignored. Shorter frame times are used when the caller
        // asks for the minimum animation time.
        if (HasOutRange(X, Y) || BlockType == BLOCK_TYPE.PENGUIN) return;
        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);
        float time = isMinAniTime ? 0.05f : 0.1f;
        blockImage.gameObject.SetActive(false);

        RNBlockCrash at = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        at.Init(transform.localPosition);

        if (BlockType == BLOCK_TYPE.ITEM && (BlockItem == BLOCK_ITEM.SHOOTINGSTAR_COL || BlockItem == BLOCK_ITEM.SHOOTINGSTAR_ROW))
        {
            // Cross wins over the piece's own direction; otherwise a row star fires a row rocket
            // and a column star fires a column rocket.
            RNBlockCrash.SHOOTINGSTAR_TYPE sType = (isCross) ? RNBlockCrash.SHOOTINGSTAR_TYPE.CROSS : (blockItem == BLOCK_ITEM.SHOOTINGSTAR_ROW) ? RNBlockCrash.SHOOTINGSTAR_TYPE.ROW : RNBlockCrash.SHOOTINGSTAR_TYPE.COL;
            at.PlayBlockRocket(isBig, sType, time, Point(), LogicalCrashBlock);
        }
        else
        {
            at.PlayShootingStar(LogicalCrashBlock);
        }

        PlayGainedMission(target);

        // Unlike most removal paths, the cell is cleared only after the effects have started,
        // because Point() above still needed the real coordinates.
        blocks[X, Y] = null;
        _x = -1;
        _y = -1;
        GetComponent<Collider>().enabled = false;

        if (selected.gameObject.activeSelf)
        {
            Select(false);
        }
    }

    /// <summary>
    /// Animations the big shooting star.
    /// </summary>
    public void AnimationBigShootingStar() {
        AnimationShootingStar(true, true, false);
    }

    /// <summary>
    /// Animations the item.
    /// </summary>
    public void AnimationItem(GameObject target = null)
    {
        // Generic item removal: the cell is vacated at once, and the cloud effect recycles the
        // piece when it ends.
        if (HasOutRange(X, Y) || BlockType == BLOCK_TYPE.PENGUIN) return;
        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);

        blocks[X, Y] = null;
        _x = -1;
        _y = -1;
        GetComponent<Collider>().enabled = false;

        if (selected.gameObject.activeSelf)
        {
            Select(false);
        }
        blockImage.gameObject.SetActive(false);

        RNBlockCrash at = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        at.Init(this.transform.localPosition);
        at.PlayCloud(LogicalCrashBlock);

        PlayGainedMission(target);
    }

    /// <summary>
    /// Removes the move bomb.
    /// </summary>
    public void RemoveMoveBomb(bool isPlaySound) {
        // Calling this twice does no harm: the second call finds nothing in the list and just sets
        // life to 0 again. StopAnimationBomb runs only when the piece was registered.
        if(movebombs.Contains(this)) {
            StopAnimationBomb();
            movebombs.Remove(this);
        }
        life = 0;
    }

    /// <summary>
    /// Removes the aurora.
    /// </summary>
    public void RemoveAurora(bool isPlaySound) {
        // Same pattern as RemoveMoveBomb, for the aurora registry.
        if(aurorabombs.Contains(this)) {
            StopAnimationBomb();
            aurorabombs.Remove(this);
        }
        life = 0;
    }

    /// <summary>
    /// Removes the shining cube.
    /// </summary>
    public void RemoveShiningCube(bool isPlaySound) {
        // Only deregisters; life and picture are left as they are.
        if(shiningcubes.Contains(this)) {
            shiningcubes.Remove(this);
        }
    }

    /// <summary>
    /// Removes the frozen star.
    /// </summary>
    /// <param name="isPlaySound">If set to <c>true</c> is play sound.</param>
    public void RemoveFrozenStar(bool isPlaySound) {
        // The ice-breaking sound plays only when the piece was still registered, so a second call
        // stays silent.
        if(frozenstars.Contains(this)) {
            frozenstars.Remove(this);
            if(isPlaySound) {
                BMSoundHelper.Play("ice_breaking", false, 1f);
            }
        }
        life = 0;
    }

    /// <summary>
    /// Reduces the life.
    /// </summary>
    public void ReduceLife(bool isAurora) {
        // Life can't drop below 0. SetBombStatus then picks feedback from the new value: going
        // from 6 to 5 starts the danger pulse, while going from 8 to 7 only ticks.
        life = Mathf.Max(life - 1, 0);
        SetBombStatus(false, isAurora);
        SetLimit();
    }

    /// <summary>
    /// isInit hides the fire without any feedback. Otherwise 5 or fewer moves left plays the danger
    /// pulse on every call, and more moves play the ticking sound and hide the fire.
    /// </summary>
    private void SetBombStatus(bool isInit, bool isAurora)
    {
        if (isInit)
        {
            bombFire.SetActive(false);
        }
        else if (life <= 5)
        {
            PlayBombDangerAnimation(isAurora);
        }
        else
        {
            BMSoundHelper.Play("bomb_ticking", false, 1f);
            bombFire.SetActive(false);
        }
    }

    // 폭탄 터지기 3,2,1,0,폭발 애니메이션 
    public void AnimationExplosion(Action callback)
    {
        // Starts the bomb blast. The callback runs only once the wobble sequence completes, about
        // 1.7 s later.
        StartCoroutine(CoAnimationExplosion(callback));
    }

    ///[Coroutine]
    private IEnumerator CoAnimationExplosion(Action callback)
    {
        // Stops the idle wobble so it doesn't fight the blast wobble that is stored in the same
        // field below.
        if (bombIdleSeq != null)
        {
            HOTween.Kill(bombIdleSeq);
        }

        Vector3 pos = transform.localPosition;
        // Moves the piece 2 units toward negative z for the blast.
        pos.z -= 2.0f;
        transform.localPosition = pos;

        // Swells to 1.3× over 0.5 s and waits that long, then wobbles: starting tilted -10°, each
        // loop turns +20° and then -20° in 0.1 s each, so six loops take 1.2 s before the blast
        // effect and callback.
        TweenParms tp = new TweenParms().Prop("localScale", Vector3.one * 1.3f).Ease(EaseType.EaseInOutBack);
        HOTween.To(transform, 0.5f, tp);
        yield return new WaitForSeconds(0.5f);

        transform.localRotation = Quaternion.Euler(0f, 0f, -10f);
        bombIdleSeq = new Sequence(new SequenceParms().Loops(6).OnComplete(delegate () {
            BMSoundHelper.Play("bomb_explode", false, 1f);
            bombFire.SetActive(false);

            RNBlockCrash at = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
            at.Init(transform.localPosition);
            at.PlayBombExplosion();

            // Rotation is reset when the blast fires, so a recycled piece doesn't start tilted.
            transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

            if (callback != null)
            {
                callback();
            }
        }));

        bombIdleSeq.Insert(0.0f, gameObject.Rotate(20.0f, 0.10f));
        bombIdleSeq.Insert(0.1f, gameObject.Rotate(-20.0f, 0.10f));
        bombIdleSeq.Play();
    }

    /// <summary>
    /// Animations the aurora.
    /// </summary>
    public void AnimationAurora(int color) {
        // Turns an aurora bomb into a plain block of the given color, stopping its idle and danger
        // animations first so they can't change the pose mid-way.
        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);

        StopAnimationAurora();
        StartCoroutine(CoAnimationAurora(color));
    }

    /// <summary>
    /// Coroutine of the animation aurora.
    /// </summary>
    private IEnumerator CoAnimationAurora(int color) {
        // Timeline: crash effect at once, state switched to a plain block after 0.3 s, picture
        // shown 0.2 s later, and registry exit 1.0 s after that.
        limit.gameObject.SetActive(false);
        blockImage.gameObject.SetActive(false);
        aniBlockImage.gameObject.SetActive(false);

        RNBlockCrash blockCrash = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        blockCrash.Init(transform.localPosition);
        blockCrash.PlayAuroraBombCrash();
        bombFire.SetActive(false);

        yield return new WaitForSeconds(0.3f);
        isDamagedByNeighbor = false;
        Vector3 pos = GetPos(X, Y);

        transform.localPosition = pos;
        blockType = RNBlockControl.BLOCK_TYPE.BLOCK;
        blockBlocker = RNBlockControl.BLOCK_BLOCKER.NONE;
        // blocks[X, Y] is this piece (asserted above), so this sets its own code to the
        // plain-block code that equals the color; color 3 makes a purple block.
        blocks[X, Y].blockNum = (byte)color;

        SetColor(color);
        blockCrash.PlayBlockChange();

        yield return new WaitForSeconds(0.2f);
        blockImage.gameObject.SetActive(true);
        SetSprite();

        yield return new WaitForSeconds(1.0f);
        // The piece stays in aurorabombs for about 1.2 s after it has turned into a plain block.
        // RemoveAurora then drops it and sets life to 0.
        RemoveAurora(false);
    }

    /// <summary>
    /// 일반 블럭이 프로즌 스타로 바꿈
    /// </summary>
    public void ChangeBlockToFrozenStar() {
        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);
        StartCoroutine( CoChangeBlockToFrozenStar() );
    }

    /// <summary>
    /// Game state flips at once, so board logic treats the piece as a fixed frozen star straight
    /// away. The ice sprite is applied only after the 1 s effect.
    /// </summary>
    private IEnumerator CoChangeBlockToFrozenStar() {

        blockType = RNBlockControl.BLOCK_TYPE.BLOCKER;
        blockBlocker = RNBlockControl.BLOCK_BLOCKER.FROZENSTAR;
        blocks[X, Y].blockNum = 61;
        isFixed = true;
        SetColor(0);
        isDamagedByNeighbor = true;

        frozenstars.Add(this);

        RNBlockCrash blockCrash = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        blockCrash.Init(transform.localPosition);
        blockCrash.PlayFrozen();
        BMSoundHelper.Play("icy", false, 1f);

        yield return new WaitForSeconds(1.0f);
        blockImage.spriteName = "ice_00";
        stateSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops the animation bomb.
    /// </summary>
    public void StopAnimationBomb() {
        // Resets the pose both bomb animations leave behind (tilt and scale), sets the counter to
        // the neutral text color and hides the fire.
        if(bombIdleSeq != null) {
            HOTween.Kill(bombIdleSeq);
            bombIdleSeq = null;
        }
        if(bombDangerSeq != null) {
            HOTween.Kill(bombDangerSeq);
            bombDangerSeq = null;
        }
        limit.color = movebombTextColor[6];
        transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        transform.localScale = Vector3.one;
        bombFire.SetActive(false);
    }

    /// <summary>
    /// Stops the animation aurora.
    /// </summary>
    public void StopAnimationAurora() {
        // Same as StopAnimationBomb but leaves the counter color and scale untouched.
        if(bombIdleSeq != null) {
            HOTween.Kill(bombIdleSeq);
            bombIdleSeq = null;
        }
        if(bombDangerSeq != null) {
            HOTween.Kill(bombDangerSeq);
            bombDangerSeq = null;
        }
        transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        bombFire.SetActive(false);
    }

    /// <summary>
    /// Adds the life move bomb.
    /// </summary>
    /// <param name="addLife">Add life.</param>
    public static void AddLifeMoveBomb(int addLife) {
        // Adds moves to every registered bomb and runs SetBombStatus again so the feedback matches
        // the new count: with addLife 5 a bomb at 3 goes to 8 and only ticks. The sum is not
        // clamped here.
        for(int i = 0; i < movebombs.Count; ++i) {
            movebombs[i].life += addLife;
            movebombs[i].SetLimit();
            movebombs[i].SetBombStatus(false, false);
        }

        for(int i = 0; i < aurorabombs.Count; ++i) {
            aurorabombs[i].life += addLife;
            aurorabombs[i].SetLimit();
            aurorabombs[i].SetBombStatus(false, true);
        }
    }

    /// <summary>
    /// Revives the move bomb.
    /// </summary>
    public static void ReviveMoveBomb() {
        // Each bomb gets 5 extra moves. Its danger and idle sequences are killed and the idle
        // wobble restarted; aurora bombs go through StopAnimationBomb too, which also sets their
        // counter to the neutral color.
        int addLife = 5;
        for(int i = 0; i < movebombs.Count; ++i) {
            movebombs[i].life += addLife;
            movebombs[i].SetLimit();
            movebombs[i].StopAnimationBomb();
            movebombs[i].AnimationBombIdle();
            movebombs[i].SetBombStatus(false, false);
        }

        for(int i = 0; i < aurorabombs.Count; ++i) {
            aurorabombs[i].life += addLife;
            aurorabombs[i].SetLimit();
            aurorabombs[i].StopAnimationBomb();
            aurorabombs[i].AnimationBombIdle();
            aurorabombs[i].SetBombStatus(false, true);
        }
    }

    /// <summary>
    /// Stops the animation all bomb.
    /// </summary>
    public static void StopAnimationAllBomb() {
        // Aurora bombs use StopAnimationAurora, which leaves their counter color and scale as they
        // are.
        for(int i = 0; i < movebombs.Count; ++i) {
            movebombs[i].StopAnimationBomb();
        }
        for(int i = 0; i < aurorabombs.Count; ++i) {
            aurorabombs[i].StopAnimationAurora();
        }
    }

    /// <summary>
    /// Plays the bomb danger.
    /// </summary>
    public static void PlayBombDanger() {
        // Starts the danger pulse on every registered bomb with 5 or fewer moves left.
        for(int i = 0; i < movebombs.Count; ++i) {
            if(movebombs[i].Life <= 5) {
                movebombs[i].PlayBombDangerAnimation(false);
            }
        }

        for(int i = 0; i < aurorabombs.Count; ++i) {
            if(aurorabombs[i].Life <= 5) {
                aurorabombs[i].PlayBombDangerAnimation(true);
            }
        }
    }

    /// <summary>
    /// Plaies the bomb danger animation.
    /// </summary>
    public void PlayBombDangerAnimation(bool isAurora) {
        // The counter and fire are reparented under the pulsing object so they scale with it; the
        // aurora bomb pulses its animator object and the move bomb its image. The object moves 2
        // units toward negative z and pulses to 1.2× over 0.5 s and back over 0.5 s; at the end
        // the fire shows and the object returns to the origin.
        GameObject parentRoot;
        if(isAurora) {
            parentRoot = aniBlockImage.gameObject;
        }
        else {
            parentRoot = blockImage.gameObject;
        }

        limit.gameObject.transform.parent = parentRoot.transform;
        bombFire.transform.parent = parentRoot.transform;

        Vector3 vUp = parentRoot.transform.localPosition;
        vUp.z -= 2.0f;
        // Puts the counter above the image in the new parent's space.
        limit.transform.localPosition = new Vector3(-0.01f, 0.57f, -1f);
        parentRoot.transform.localPosition = vUp;
        BMSoundHelper.Play("bomb_danger", false, 1f);

        bombDangerSeq = new Sequence(new SequenceParms().OnComplete(delegate() {
            bombFire.SetActive(true);
            parentRoot.transform.localPosition = Vector3.zero;
        }));

        TweenParms tp = new TweenParms().Prop("localScale", Vector3.one * 1.2f);
        bombDangerSeq.Insert(0.0f, HOTween.To(parentRoot.transform, 0.5f, tp));

        tp = new TweenParms().Prop("localScale", Vector3.one);
        bombDangerSeq.Insert(0.5f, HOTween.To(parentRoot.transform, 0.5f, tp));

        bombDangerSeq.Play();
    }

    ///<summary>
    ///Shining Cube의 칼라를 바꾼다
    ///</summary>
    public void ChangeShiningCubeColor(int ColorIdx)
    {
        // Off-board pieces and anything other than a shining cube are ignored.
        if (HasOutRange(X, Y))
        {
            return;
        }

        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);

        if(blockBlocker != BLOCK_BLOCKER.SHININGCUBE) {
            return;
        }

        // Cube code is 45 + color, so ColorIdx 2 gives 47. In simple shining-cube mode the board's
        // per-code alive counts move from the old code to the new one, and codes the board doesn't
        // track are skipped.
        int cubeNum = 45 + ColorIdx;
        if (RNBoardControl.Instance.isSimpleShiningCube)
        {
            if (RNBoardControl.Instance.aliveCount.ContainsKey(blockNum))
            {
                RNBoardControl.Instance.aliveCount[blockNum]--;
            }
            if (RNBoardControl.Instance.aliveCount.ContainsKey(cubeNum))
            {
                RNBoardControl.Instance.aliveCount[cubeNum]++;
            }
        }

        blocks[X, Y].blockNum = (byte)cubeNum;
        SetColor(ColorIdx);

        // Kills color tweens still running on both sprites, so a quick second change doesn't fight
        // the first.
        HOTween.Kill(blockImage);
        HOTween.Kill(stateSprite);

        // change color animation
        Sequence seq = new Sequence();
        shine.gameObject.SetActive(true);
        shine.Reset();

        //색으로 변해하고 0.4초후 shine
        Color c = blockImage.color;
        // Fades both sprites to alpha 0.4 over 0.4 s, redraws with the new color at that point,
        // then fades back to full alpha over 0.5 s while the shine plays. The shine is released
        // and hidden at the end.
        TweenParms tp = new TweenParms().Prop("color", new Color(c.r, c.g, c.b, 0.4f)).OnComplete(delegate() {
            SetSprite();
        });

        seq.Insert(0.0f, HOTween.To(blockImage, 0.4f, tp));
        seq.Insert(0.0f, HOTween.To(stateSprite, 0.4f, tp));

        //shine 종료후 0.5초 원래색으로 복귀 
        tp = new TweenParms().Prop("color", new Color(c.r, c.g, c.b, 1.0f)).OnComplete(delegate() {
            shine.Release();
            shine.gameObject.SetActive(false);
        });

        seq.Insert(0.4f, HOTween.To(blockImage, 0.5f, tp));
        seq.Insert(0.4f, HOTween.To(stateSprite, 0.5f, tp));
        seq.Play();
    }

    /// <summary>
    /// Determines whether this instance is able crush hammer.
    /// </summary>
    /// <returns><c>true</c> if this instance is able crush hammer; otherwise, <c>false</c>.</returns>
    public bool IsAbleCrushHammer() {
        // Penguins and candy jars can't be hit by the hammer; everything else can.
        if(BlockType == BLOCK_TYPE.PENGUIN) return false;
        if(blockBlocker == BLOCK_BLOCKER.CANDYJAR) return false;
        return true;
    }

    /// <summary>
    /// Reaction to a match next to this blocker, given the matched color. Candy jars go on only
    /// when CollectColor accepts the color, and hats only for their own color. Makers only count
    /// their life down. Every other blocker takes a normal hit through DestroyBlocker.
    /// </summary>
    public void CheckMeAndMyNeighborColor(GameObject target, int neighborColorType) {
        if(blockBlocker == BLOCK_BLOCKER.CANDYJAR) {
            if(!candyJar.CollectColor(neighborColorType)) {
                return;
            }
        }
        else if(blockBlocker == BLOCK_BLOCKER.MYSTERYHAT) {
            if(PrivateColorType != neighborColorType) {
                return;
            }
        }
        else if ((blockBlocker == BLOCK_BLOCKER.ICEPOP_MAKER) || (blockBlocker == BLOCK_BLOCKER.BUBBLEFISH))
        {
            // A maker at zero takes no more hits until its countdown fires.
            if (life == 0) 
            {
                return;
            }
            --life;
            return;
        }

        DestroyBlocker(target);
    }

    public void CheckMyBlockerTypeAndItemType(GameObject target, BLOCK_ITEM itemType)
    {
        // Reaction to an item blast. Candy jars and freezers ignore items. Cakes take a hit only
        // while their manager's maxCountAtOnce is not negative. Makers count down as in
        // CheckMeAndMyNeighborColor, and every other blocker goes to DestroyBlocker.
        if (blockBlocker == BLOCK_BLOCKER.CANDYJAR || blockBlocker == BLOCK_BLOCKER.FREEZER)
        {
            return;
        }
        else if (blockBlocker == BLOCK_BLOCKER.CAKE || blockBlocker == RNBlockControl.BLOCK_BLOCKER.COLOR_CAKE)
        {
            if (this.cake.myManager.maxCountAtOnce < 0)
            {
                return;
            }
        }
        else if ((blockBlocker == BLOCK_BLOCKER.ICEPOP_MAKER) || (blockBlocker == BLOCK_BLOCKER.BUBBLEFISH))
        {
            if (life == 0)
            {
                return;
            }
            --life;
            return;
        }
       
        DestroyBlocker(target);
    }


    /// <summary>
    /// Destoies the blocker.
    /// </summary>
    /// <param name="target">Target.</param>
    public void DestroyBlocker(GameObject target) {
        // One hit on a blocker. life is lowered before the branches so that they can test life ==
        // 0 for the last hit. With a target the piece's picture flies to the goal counter; without
        // one it plays a local effect. Off-board pieces are ignored.
        if (HasOutRange(X, Y)) return;
        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);

        --life;

        if(blockBlocker == BLOCK_BLOCKER.ICECREAM || blockBlocker == BLOCK_BLOCKER.ICECREAM2) {
            if(target != null) {
                DestroyBlockerWithTargetCollecting(
                    target.transform.position,
                    target.transform.localScale.y,
                    true, "goal_get"
                    );
            }
            else {
                DestroyAfterUpDownEffect();
            }
        }
        else if(blockBlocker == BLOCK_BLOCKER.JOLLYFISH1 ||
                blockBlocker == BLOCK_BLOCKER.JOLLYFISH2 ||
                blockBlocker == BLOCK_BLOCKER.JOLLYFISH3)
        {
            if(life == 0)
            {
                if(target != null) {
                    AnimationJollyFish(false, target.transform.position);
                }
                else {
                    DestroyAfterUpDownEffect();
                }
            }
            else
            {
                // A jellyfish with hits left drops one level: JOLLYFISH2 becomes code 33
                // (JOLLYFISH1) and JOLLYFISH3 becomes code 34 (JOLLYFISH2).
                if(blockBlocker == BLOCK_BLOCKER.JOLLYFISH2) {
                    blockNum = 33;
                }
                else {
                    blockNum = 34;
                }

                // Init reads the new code again and sets life from blockerLifes, which matches the
                // lowered count: JOLLYFISH3 at 3 drops to 2 and becomes code 34 with 2, and
                // JOLLYFISH2 at 2 drops to 1 and becomes code 33 with 1. The piece keeps its cell.
                Init(X, Y, (byte)blockNum);
                AnimationJollyFish(true, Vector3.zero);
            }
        }
        else if(blockBlocker == BLOCK_BLOCKER.STARDUST) {
            if(life == 0) {
                if(target != null) {
                    DestroyStarDust(target.transform.position, target.GetComponent<Renderer>().bounds.size.y, true);
                }
                else {
                    DestroyAfterUpDownEffect();
                }
            }
            else {
                // The stack shrinks by one piece while the cell stays taken. X < 5 tells the stack
                // root whether the piece is in the left part of the board.
                blockNum--;
                starDust.RemoveStarDust(X < 5);
            }
        }
        else if(blockBlocker == BLOCK_BLOCKER.MOVEBOMB) {
            // Move bombs, aurora bombs and frozen stars leave their registry first so board-wide
            // bomb passes skip them, and then go through Crash.
            RemoveMoveBomb(true);
            Crash(RNBoardControl.ITEM_MODE.NONE, false, target);
        }
        else if(blockBlocker == BLOCK_BLOCKER.SHININGCUBE) {
            if(target != null) {
                DestroyBlockerWithTargetCollecting(
                    target.transform.position,
                    target.transform.localScale.y,
                    true, "goal_get"
                    );
            }
            else {
                Crash(RNBoardControl.ITEM_MODE.NONE, false, target);
            }
        }
        else if(blockBlocker == BLOCK_BLOCKER.AURORABOMB) {
            RemoveAurora(true);
            Crash(RNBoardControl.ITEM_MODE.NONE, false, target);
        }
        else if(blockBlocker == BLOCK_BLOCKER.FROZENSTAR) {
            RemoveFrozenStar(true);
            transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            Crash(RNBoardControl.ITEM_MODE.NONE, false, target);
        }
        else if(blockBlocker == BLOCK_BLOCKER.GINGERMAN) {
            if(target != null) {
                DestroyBlockerWithTargetCollecting(
                    target.transform.position,
                    target.transform.localScale.y,
                    true, "goal_get"
                    );
            }
            else {
                Crash(RNBoardControl.ITEM_MODE.NONE, false, target);
            }
        }
        else if (blockBlocker == BLOCK_BLOCKER.GINGERMAN_WHITE)
        {
            Crash(RNBoardControl.ITEM_MODE.NONE, false, target);
        }
        else if (blockBlocker == BLOCK_BLOCKER.CANDYJAR)
        { 
            if (life == 0) {
                if (target != null) {
                   
                    DestroyBlockerWithTargetCollecting(target.transform.position, target.transform.localScale.y, true, "goal_get");
                }
                else {
                    Crash(RNBoardControl.ITEM_MODE.NONE, false, target);
                }
            }
        }
        else if (blockBlocker == BLOCK_BLOCKER.MYSTERYHAT)
        {
            AnimationMysteryHat(target, "goal_get");
        }
        else if (blockBlocker == BLOCK_BLOCKER.CAKE || blockBlocker == BLOCK_BLOCKER.COLOR_CAKE)
        {
            // breakCakePiece reports the cake's remaining life, or a negative value when no piece
            // breaks, in which case the method returns with no effect. When the remaining life
            // reaches 0 the board breaks the whole cake by its number.
            int eatenRet = this.cake.breakCakePiece(this.blockNum, X, Y, blocks, null);

            if (eatenRet >= 0)
            {
                life = eatenRet;
                if (target != null)
                {
                    this.DoOnlyTargetCollecting(target);
                }
                else
                {
                    GameObject at = BMPool.GetItem("RNBlock", transform.parent);
                    at.transform.localPosition = transform.localPosition;
                    RNBlockControl cb = at.GetComponent<RNBlockControl>();
                    cb.blockImage.gameObject.SetActive(true);

                    string[] name = RNBlockControl.GetBlockSpriteName(this.blockNum);
                    cb.blockImage.spriteName = name[0];
                    cb.DestroyAfterUpDownEffect(true);
                }
                if (life == 0) {
                    RNBoardControl.Instance.BreakWholeCake(this.cake.myCakeNumber);
                }
            }
            else
            {
                return;
            }
        }
        else if (blockBlocker == BLOCK_BLOCKER.POPCORN)
        {
            // Popcorn only plays its effect, and the goal fly-in when there is a target; the piece
            // stays on the board.
            RNBlockCrash at = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
            at.Init(transform.localPosition);
            at.PlayPopcorn();
            if (target != null) {
                this.DoOnlyTargetCollecting(target);
            }
        }
        else if (blockBlocker == BLOCK_BLOCKER.STARDUST_DARK)
        {
            if (target != null) {
                DestroyBlockerWithTargetCollecting(target.transform.position, target.transform.localScale.y, true, "goal_get");
            }
            else {
                DestroyAfterUpDownEffect();
            }
        }
        else if (blockBlocker == BLOCK_BLOCKER.BEADS_ICECREAM)
        {
            if (target != null)
            {
                DestroyBlockerWithTargetCollecting(target.transform.position, target.transform.localScale.y, true, "goal_get");
            }
            else
            {
                DestroyAfterUpDownEffect();
            }
        }
    }

    /// <summary>
    /// Vacates the cell at once and lets the GainedMission effect carry the picture to targetPos,
    /// calling LogicalCrashBlock when it lands. BlockNum is still intact when the sprite name is
    /// read, so the effect shows this piece's picture.
    /// </summary>
    public void DestroyBlockerWithTargetCollecting(Vector3 targetPos, float size, bool isClearBlockerGame, string collectSound) {
        PriveLio.Diagnostics.Debugger.Assert(true, "RNBlockControl.CoAnimationBlocker: targetPos is null");

        GainedMission at = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
        at.Init(transform.localPosition, false);

        blockImage.gameObject.SetActive(false);

        blocks[X, Y] = null;
        _x = -1;
        _y = -1;
        GetComponent<Collider>().enabled = false;

        if(selected.gameObject.activeSelf) {
            Select(false);
        }

        at.PlayBlocker(targetPos, size, isClearBlockerGame, collectSound, RNBlockControl.GetBlockSpriteName(BlockNum), LogicalCrashBlock, true);
    }

    /// <summary>
    /// Plays the goal fly-in without removing this piece (the callback is empty). Cakes and popcorn
    /// use it because they stay on the board.
    /// </summary>
    private void DoOnlyTargetCollecting(GameObject target) {
        GainedMission at = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
        at.Init(transform.localPosition, true);
        at.PlayBlocker(target.transform.position, target.transform.localScale.y, true, "goal_get", RNBlockControl.GetBlockSpriteName(BlockNum), () => { }, true);
    }

    /// <summary>
    /// Draws ran in 1–1000, since the upper bound is excluded, and turns it into an index into
    /// randomBoxForMysteryHat. Example: ran 300 falls in 251–325 and picks index 7 or 8, giving
    /// code 21 or 22, a shooting star. The picks based on color add GetRandomColorIndex so that the
    /// color lands in the matching per-color entry.
    /// </summary>
    private void AnimationMysteryHat(GameObject target, string collectSound) {
        mysteryHatLight.SetActive(false);

        int ran = UnityEngine.Random.Range(1,1001);
        int randomNum = 0;
        // This local hides the field. Only the move bomb pick sets it, to 15, and Init treats 0 as
        // "use the default".
        int life = 0;
        if(0 < ran && ran < 151) {              // 15%
            randomNum = RNBoardControl.Instance.GetRandomColorIndex(-1) - 1;        // block
        }
        else if(150 < ran && ran < 251) {       // 10%
            randomNum = 6;     // ice cream
        }
        else if(250 < ran && ran < 326) {       // 7.5%
            randomNum = UnityEngine.Random.Range(7, 9);     // shootingstar
        }
        else if(325 < ran && ran < 401) {       // 7.5%
            randomNum = 8 + RNBoardControl.Instance.GetRandomColorIndex(-1);     // ufo
        }
        else if(400 < ran && ran < 451) {        // 5%
            randomNum = 15;     // bigbang
        }
        else if(450 < ran && ran < 576) {       // 12.5%
            randomNum = 15 + RNBoardControl.Instance.GetRandomColorIndex(-1);     // color stardust
        }
        else if(575 < ran && ran < 676) {       // 10%
            randomNum = 22;     // stardust
        }
        else if(675 < ran && ran < 751) {       // 7.5%
            randomNum = 23;     // gingerman
        }
        else if(750 < ran && ran < 876) {       // 12.5%
            randomNum = 24;     // frozen star
        }
        else if(875 < ran) {                    // 12.5%
            randomNum = 24 + RNBoardControl.Instance.GetRandomColorIndex(-1);     // move bomb
            life = 15;
        }

        // The cell and code are saved before the cell is vacated, because the replacement is
        // placed at the same cell and the fly-in needs the hat's picture.
        int mPosX = this._x;
        int mPosY = this._y;
        int mBlockNum = BlockNum;

        blocks[X, Y] = null;
        _x = -1;
        _y = -1;
        GetComponent<Collider>().enabled = false;

        blockImage.gameObject.SetActive(false);

        if(selected.gameObject.activeSelf) {
            Select(false);
        }

        GameObject at = BMPool.GetItem("RNBlock", transform.parent);
        at.name = this.gameObject.name;
        RNBlockControl block = at.GetComponent<RNBlockControl>();
        // A new pooled piece takes over the hat's cell through Init, so the board has a new piece
        // while this hat is still animating.
        block.Init(mPosX, mPosY, (byte)randomBoxForMysteryHat[randomNum], life);
        blocks[mPosX, mPosY] = block;

        if(target != null) {
            GainedMission obj = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
            obj.Init(transform.localPosition, false);
            // The hat piece is recycled only after its picture has reached the goal. Without a
            // target it is recycled at once.
            obj.PlayBlocker(target.transform.position, target.transform.localScale.y, true, collectSound, RNBlockControl.GetBlockSpriteName(mBlockNum), delegate() {
                LogicalCrashBlock();
                blockImage.gameObject.SetActive(true);
            }, true);
        }
        else {
            LogicalCrashBlock();
        }
    }

    /// <summary>
    /// jelly udates to isfrozen or jellfish create 
    /// </summary>
    private void AnimationJollyFish(bool isFrozen, Vector3 targetPos) {
        // isFrozen plays the downgrade effect and keeps the piece on the board. Otherwise the cell
        // is vacated and the jellyfish flies to targetPos, being recycled when it arrives.
        if (isFrozen)
        {
            RNBlockCrash at = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
            at.Init(transform.localPosition);
            at.PlayJollyFish();
        }
        else {
            blockImage.gameObject.SetActive(false);

            blocks[X, Y] = null;
            _x = -1;
            _y = -1;
            GetComponent<Collider>().enabled = false;

            if(selected.gameObject.activeSelf) {
                Select(false);
            }

            GainedMission at = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
            at.Init(transform.localPosition, false);
            at.PlayJollyFish(targetPos, LogicalCrashBlock, true);
        }
    }

    /// <summary>
    /// 꼬마별 깨짐
    /// </summary>
    private void DestroyStarDust(Vector3 targetPos, float size, bool isClearBlockerGame, bool isAtOnce = false) {
        // Vacates the cell; the stack root then flies its pieces to targetPos, shifted 0.05 right
        // and 1 unit toward negative z from this piece. posx is saved before X is reset so the
        // at-once variant can still tell which part of the board the piece was in.
        PriveLio.Diagnostics.Debugger.Assert(true, "RNBlockControl.CoAnimationStarDust : targetPos is null");

        blockImage.gameObject.SetActive(false);

        blocks[X, Y] = null;
        int posx = X;
        _x = -1;
        _y = -1;
        GetComponent<Collider>().enabled = false;

        if(selected.gameObject.activeSelf) {
            Select(false);
        }


        targetPos.z = transform.position.z - 1.0f;
        targetPos.x += 0.05f;

        if(isAtOnce) {
            starDust.AllRemoveStarDustAtOnce(targetPos, this.gameObject, size, posx < 5);
        }
        else {
            starDust.AllRemoveStarDust(targetPos, this.gameObject, size);
        }
    }

    /// <summary>
    /// 버블, 더스트 이펙트
    /// </summary>
    public void DestroyAfterUpDownEffect(bool isFakeBlock = false) {
        // Fly-off arc: up 1.5 cells and sideways (0.7 cells right when in columns 0–4, otherwise 2
        // cells left), then 3.3 cells down from that point. The piece spins 180° and shrinks to
        // zero from 0.6 s to 1.0 s. LogicalCrashBlock runs when the fall ends at 1.0 s. With
        // isFakeBlock the grid and collider are left alone.
        int posx = X;
        if(!isFakeBlock) {
            blocks[X, Y] = null;
            _x = -1;
            _y = -1;
            GetComponent<Collider>().enabled = false;
        }

        if(selected.gameObject.activeSelf) {
            Select(false);
        }

        Vector3 pos = transform.localPosition;
        pos.z -= 1.5f;

        Sequence seq = new Sequence();

        Vector3 targetMiddlePos;
        Vector3 targetPos;

        targetMiddlePos = pos;
        targetMiddlePos.y += RNAccessOption.CELL_SCALE * 1.5f;
        targetMiddlePos.x += posx < 5 ? RNAccessOption.CELL_SCALE * 0.7f : -RNAccessOption.CELL_SCALE * 2.0f;
        targetPos = targetMiddlePos;
        targetPos.y -= RNAccessOption.CELL_SCALE * 3.3f;

        TweenParms tp = new TweenParms().Prop("localPosition", targetMiddlePos).Ease(EaseType.EaseOutSine);
        seq.Insert(0.0f, HOTween.To(transform, 0.4f, tp));
        seq.Insert(0.0f, gameObject.Rotate(180f, 1.0f));

        tp = new TweenParms().Prop("localPosition", targetPos).Ease(EaseType.EaseInOutQuad).OnComplete(delegate() {
            LogicalCrashBlock();
        });
        seq.Insert(0.4f, HOTween.To(transform, 0.6f, tp));

        tp = new TweenParms().Prop("localScale", Vector3.zero);
        seq.Insert(0.6f, HOTween.To(transform, 0.4f, tp));

        seq.AppendInterval(0.5f);
        seq.Play();
    }

    /// <summary>
    /// Crash the specified isHammer.
    /// </summary>
    public void Crash(RNBoardControl.ITEM_MODE itemMode, bool isLayeredBlock, GameObject target = null) {
        // Generic removal. Penguins and off-board pieces are ignored. The cell is vacated except
        // for a white gingerman, which CrashBlockerByForce turns into a plain gingerman in place.
        // The kind then picks the effect: items, blockers, plain blocks with the default effect,
        // or the hammer effect when an item mode is active.
        if (HasOutRange(X, Y) || BlockType == BLOCK_TYPE.PENGUIN)
        {
            return;
        }

        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);
        if (BlockType == BLOCK_TYPE.PENGUIN && itemMode != RNBoardControl.ITEM_MODE.NONE) return;

        if(blockBlocker != BLOCK_BLOCKER.GINGERMAN_WHITE) {
            blocks[X, Y] = null;
            _x = -1;
            _y = -1;
            GetComponent<Collider>().enabled = false;

            if(selected.gameObject.activeSelf) {
                Select(false);
            }
        }


        if(BlockType == BLOCK_TYPE.PENGUIN) {
            CrashPenguin(target);
        }
        else if(BlockType == BLOCK_TYPE.ITEM) {
            CrashItem(target);
        }
        else if(BlockType == BLOCK_TYPE.BLOCKER) {
            CrashBlockerByForce(target);
        }
        else if(itemMode == RNBoardControl.ITEM_MODE.NONE) {
            // BLOCK, COMBINATION and NONE kinds reach here when no item mode is active. Layered
            // blocks get their own crash effect and no goal fly-in.
            CrashEtcBlock(isLayeredBlock, target);
        }
        else {
            CrashHammer(target);
        }
    }

    /// <summary>
    /// Crashs the penguin.
    /// </summary>
    private void CrashPenguin(GameObject target) {
        RNBlockCrash at = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        at.Init(transform.localPosition);
        blockImage.gameObject.SetActive(false);
        coinSprite.gameObject.SetActive(false);

        at.PlayCrashPenguin(LogicalCrashBlock);
        if(target != null) {
            GainedMission obj = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
            obj.Init(transform.localPosition, false);
            obj.PlayBlocker(target.transform.position, target.transform.localScale.y, true, "goal_get", RNBlockControl.GetBlockSpriteName(BlockNum), () => { }, true);
        }
    }

    /// <summary>
    /// item crash 함수 -> ufo와 shooting star의 경우 이곳으로가지 않음 
    /// </summary>
    private void CrashItem(GameObject target) {
        // The image and UFO light are hidden in the effect's callback, so the piece stays visible
        // until the effect says it is done.
        RNBlockCrash at = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        at.Init(transform.localPosition);

        at.PlayCrashItem(() => {
            blockImage.gameObject.SetActive(false);
            ufoLight.SetActive(false);
            LogicalCrashBlock();
        });

        PlayGainedMission(target);
    }

    /// <summary>
    /// 블럭에레이터의 영향을 받는 의해 블럭이 부서짐 ex)!
    /// </summary>
    private void CrashBlockerByForce(GameObject target) {
        // Hides the image except for a white gingerman, which stays on the board, and then plays a
        // per-kind effect that in most cases recycles the piece through LogicalCrashBlock.
        if(blockBlocker != BLOCK_BLOCKER.GINGERMAN_WHITE) {
            blockImage.gameObject.SetActive(false);
        }

        switch(blockBlocker) {
            // These kinds share one effect. With no target, a clear-mission effect plays and the
            // piece is recycled after 0.5 s; with a target, the picture flies to the goal and is
            // recycled on arrival.
            case BLOCK_BLOCKER.ICECREAM:
            case BLOCK_BLOCKER.ICECREAM2:
            case BLOCK_BLOCKER.JOLLYFISH1:
            case BLOCK_BLOCKER.CANDYJAR:
                GainedMission at = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
                at.Init(transform.localPosition, false);
                if(target == null) {
                    at.PlayClearMission();
                    at.Abandon(0.5f, LogicalCrashBlock);
                }
                else {
                    at.PlayBlocker(target.transform.position, target.transform.localScale.y, true, "goal_get", RNBlockControl.GetBlockSpriteName(BlockNum), LogicalCrashBlock, true);
                }
                break;
            case BLOCK_BLOCKER.MOVEBOMB:
                limit.gameObject.SetActive(false);
                bombFire.SetActive(false);

                RNBlockCrash moveBombCrash = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
                moveBombCrash.Init(transform.localPosition);
                // colorType - 1 selects the per-color crash effect, so a purple bomb (3) uses
                // effect index 2.
                moveBombCrash.PlayCrashDefault(colorType - 1, LogicalCrashBlock);

                if(target != null) {
                    GainedMission obj = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
                    obj.Init(transform.localPosition, false);
                    obj.PlayBlocker(target.transform.position, target.transform.localScale.y, true, "goal_get", RNBlockControl.GetBlockSpriteName(BlockNum), () => { }, true);
                }
                break;
            case BLOCK_BLOCKER.SHININGCUBE:
                RNBlockCrash cubeCrash = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
                cubeCrash.Init(transform.localPosition);
                cubeCrash.PlayCrashDefault(colorType - 1, LogicalCrashBlock);

                if(target != null) {
                    GainedMission obj = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
                    obj.Init(transform.localPosition, false);
                    obj.PlayBlocker(target.transform.position, target.transform.localScale.y, true, "goal_get", RNBlockControl.GetBlockSpriteName(BlockNum), () => { }, true);
                }
                break;
            case BLOCK_BLOCKER.AURORABOMB:
                limit.gameObject.SetActive(false);
                bombFire.SetActive(false);
                aniBlockImage.gameObject.SetActive(false);

                RNBlockCrash auroraCrash = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
                auroraCrash.Init(transform.localPosition);
                auroraCrash.PlayCrashAuroraBomb(LogicalCrashBlock);

                if(target != null) {
                    GainedMission obj = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
                    obj.Init(transform.localPosition, false);
                    obj.PlayBlocker(target.transform.position, target.transform.localScale.y, true, "goal_get", RNBlockControl.GetBlockSpriteName(BlockNum), () => { }, true);
                }
                break;
            case BLOCK_BLOCKER.FROZENSTAR:
                RNBlockCrash frozenStarCrash = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
                frozenStarCrash.Init(transform.localPosition);
                frozenStarCrash.PlayCrashFrozenstar(LogicalCrashBlock);

                if(target != null) {
                    GainedMission obj = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
                    obj.Init(transform.localPosition, false);
                    obj.PlayBlocker(target.transform.position, target.transform.localScale.y, true, "goal_get", RNBlockControl.GetBlockSpriteName(BlockNum), () => { }, true);
                }
                break;
            case BLOCK_BLOCKER.GINGERMAN:
                RNBlockCrash gingerManCrash = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
                gingerManCrash.Init(transform.localPosition);
                gingerManCrash.PlayCrashGingerMan(life, LogicalCrashBlock);

                if(target != null) {
                    GainedMission obj = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
                    obj.Init(transform.localPosition, false);
                    obj.PlayBlocker(target.transform.position, target.transform.localScale.y, true, "goal_get", RNBlockControl.GetBlockSpriteName(BlockNum), () => { }, true);
                }
                break;
            // Not recycled: the effect gets no callback, and the piece becomes code 62 with its
            // image still shown and its cell kept, so the next crash removes it for good.
            case BLOCK_BLOCKER.GINGERMAN_WHITE:
                RNBlockCrash whiteGingerManCrash = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
                whiteGingerManCrash.Init(transform.localPosition);
                whiteGingerManCrash.PlayCrashGingerMan(life, null);

                blockBlocker = BLOCK_BLOCKER.GINGERMAN;
                blockNum = 62;
                SetSprite();
                break;
        
            case BLOCK_BLOCKER.CAKE:
                break;
            case BLOCK_BLOCKER.POPCORN:
                RNBlockCrash popcornCrash = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
                popcornCrash.Init(transform.localPosition);
                popcornCrash.PlayPopcorn();

                if (target != null)
                {
                    this.DoOnlyTargetCollecting(target);
                }
                break;
            default:
                // Kinds without a case, such as STARDUST_DARK or FREEZER, trip the debug assert
                // and are recycled at once.
                PriveLio.Diagnostics.Debugger.Assert(false, "RNBlockControl.CrashBlocker -- blockBlocker " + blockBlocker.ToString() + " invaild");
                LogicalCrashBlock();
                break;
        }
    }

    /// <summary>
    /// Crashs the hammer.
    /// </summary>
    private void CrashHammer(GameObject target) {
        // colorType - 1 selects the per-color hammer effect. The picture is hidden and the piece
        // recycled only when the effect calls back.
        Debug.Log("---- CrashHammer");
        RNBlockCrash at = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        at.Init(transform.localPosition);

        at.PlayCrashHammer(colorType - 1, delegate () {
            blockImage.gameObject.SetActive(false);
            stateSprite.gameObject.SetActive(false);
            BMSoundHelper.Play("block_crush", false, 1f);
            LogicalCrashBlock();
        });

        if(target != null) {
            Debug.Log("----- CrashHammer _ GainedMission");
            GainedMission obj = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
            obj.Init(transform.localPosition, false);
            obj.PlayBlocker(target.transform.position, target.transform.localScale.y, true, "goal_get", RNBlockControl.GetBlockSpriteName(BlockNum), () => { }, true);
        }
    }

    /// <summary>
    /// Crashs the etc block.
    /// </summary>
    /// <param name="isLayeredBlock">If set to <c>true</c> is layered block.</param>
    private void CrashEtcBlock(bool isLayeredBlock, GameObject target) {
        // Plain-block crash: the image is hidden at once and the effect recycles the piece when it
        // ends.
        blockImage.gameObject.SetActive(false);

        RNBlockCrash at = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        at.Init(transform.localPosition);

        if(isLayeredBlock) {
            at.PlayCrashLayered(LogicalCrashBlock);
        }
        else {
            at.PlayCrashDefault(colorType - 1, LogicalCrashBlock);
            if(target != null) {
                GainedMission obj = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
                obj.Init(transform.localPosition, false);
                obj.PlayBlocker(target.transform.position, target.transform.localScale.y, true, "goal_get", RNBlockControl.GetBlockSpriteName(BlockNum), () => { }, true);
            }
        }
    }

    /// <summary>
    /// Plaies the gained mission.
    /// </summary>
    /// <param name="target">The Target Object</param>
    public void PlayGainedMission(GameObject target) {
        // Goal fly-in for paths that remove the piece themselves; nothing happens without a
        // target.
        if(target != null) {
            GainedMission obj = BMPool.GetItem("GainedMission", transform.parent).GetComponent<GainedMission>();
            obj.Init(transform.localPosition, false);
            obj.PlayBlocker(target.transform.position, target.transform.localScale.y, true, "goal_get", RNBlockControl.GetBlockSpriteName(BlockNum), () => { }, true);
        }
    }

    /// <summary>
    /// Bounce this instance.
    /// </summary>
    public void Bounce() {
        // Hop of 5% of the sprite height, up and back down over 1/12 s each. Nothing happens when
        // this piece's grid slot is empty.
        if(blocks[X, Y] == null) return;

        Vector3 origineY = transform.localPosition;
        Vector3 targetY = transform.localPosition;
        targetY.y += blockImage.GetComponent<Renderer>().bounds.size.y * 0.05f; // 5% of scale

        bounceSeq = new Sequence();
        bounceSeq.Append(HOTween.To(transform, 0.0833f, new TweenParms().Prop("localPosition", targetY).Ease(EaseType.EaseOutQuad, 10)));
        bounceSeq.Append(HOTween.To(transform, 0.0833f, new TweenParms().Prop("localPosition", origineY).Ease(EaseType.EaseInQuad, 10)));
        bounceSeq.Play();
    }

    /// <summary>
    /// Select the specified isSelected.
    /// </summary>
    /// <param name="isSelected">If set to <c>true</c> is selected.</param>
    public void Select(bool isSelected) {
        // The selection frame is a separate sprite, so selecting doesn't touch the block picture.
        selected.gameObject.SetActive(isSelected);
    }

    /// <summary>
    /// Changes the color.
    /// </summary>
    /// <param name="color">Color.</param>
    public void ChangeColor(int color, RNBoardControl.ITEM_MODE itemMode = RNBoardControl.ITEM_MODE.NONE)
    {
        // Only plain blocks change color; their code is set to the color, since a plain block's
        // code equals its color. PAINT mode picks the paint variant of the effect, and SetSprite
        // runs when the effect calls back.
        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);
        if(blockType != BLOCK_TYPE.BLOCK)
        {
            return;
        }

        blocks[X, Y].blockNum = (byte)color;
        SetColor(color);

        RNBlockCrash at = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        at.Init(transform.localPosition);
        at.PlayChangeBlock(itemMode == RNBoardControl.ITEM_MODE.PAINT, color - 1, SetSprite);
    }

    /// <summary>
    /// Changes the color with animation.
    /// </summary>
    /// <param name="time">Time.</param>
    public void ChangeColorWithAnimation(float time) {
        // Shrinks the image and the selection frame to 0.1× over time, redraws with SetSprite at
        // that moment, then grows them back over time, 2 × time in all. The color must already be
        // set, because this only redraws.
        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);

        if(changeColorSeq != null) {
            HOTween.Kill(changeColorSeq);
        }

        blockImage.transform.localScale = Vector3.one;
        selected.transform.localScale = Vector3.one;

        changeColorSeq = new Sequence();
        changeColorSeq.Append(HOTween.To(blockImage.transform, time, new TweenParms().Prop("localScale", Vector3.one * 0.1f)));
        changeColorSeq.Insert(0.0f, HOTween.To(selected.transform, time, new TweenParms().Prop("localScale", Vector3.one * 0.1f)));
        changeColorSeq.Append(HOTween.To(blockImage.transform, time, new TweenParms().Prop("localScale", Vector3.one)));
        changeColorSeq.Insert(time, HOTween.To(selected.transform, time, new TweenParms().Prop("localScale", Vector3.one)));
        changeColorSeq.InsertCallback(time, delegate() {
            SetSprite();
        });

        changeColorSeq.Play();
    }

    /// <summary>
    /// Moves the block to the specified cell.
    /// </summary>
    public void MoveTo(int _x, int _y, float dur, bool isDrop = false) {
        // The grid is updated at once through Set, so board logic sees the piece in its new cell
        // while the picture is still travelling. isDrop uses the jump-and-fall coroutine, which
        // does not use dur. HOTween.Complete finishes any tween on the transform first so it
        // doesn't fight the coroutine.
        PriveLio.Diagnostics.Debugger.Assert(!HasOutRange(_x, _y));

        movingBlockCnt++;
        isMoving = true;

        Vector3 from = GetPos(X, Y);
        Vector3 to = GetPos(_x, _y);
        Set(_x, _y);

        HOTween.Complete(transform);
        object[] param = new object[3] { from, to, dur };
        if(isDrop) {
            StartCoroutine("CoMoveBlocksByVel", param);
        }
        else {
            StartCoroutine("CoMoveBlocksByTime", param);
        }
    }

    /// <summary>
    /// Moves the block from the specified position to its cell.
    /// </summary>
    public void MoveFrom(Vector3 from, float dur, bool isDrop = false) {
        // Animates into the piece's current cell from an outside point; the grid itself is not
        // changed.
        PriveLio.Diagnostics.Debugger.Assert(true, "RNBlockControl.MoveFrom : from is null");

        movingBlockCnt++;
        isMoving = true;

        transform.localPosition = from;
        Vector3 to = GetPos(X, Y);

        HOTween.Complete(transform);
        object[] param = new object[3] { from, to, dur };
        StartCoroutine("CoMoveBlocksByTime", param);
    }

    /// <summary>
    /// 텔레포트 스테이지에서 블럭을 아래로 내림
    /// </summary>
    public bool MoveDownForTeleportStage(RNBlockControl lastBlock = null) {
        // Gravity step for teleport stages. On a cell with an out-teleport, the piece jumps to the
        // partner's cell when that cell is empty. Otherwise it drops through empty cells below,
        // stopping above any piece, any cage or empty layered cell, or at row 0. lastMovingBlock
        // records the latest mover, and when that same piece finds no move the board's
        // isTeleporting flag is cleared.
        bool isMoved = false;
        TeleportManager teleport = RNBoardControl.Instance.teleportManagerList[X, Y];

        if(teleport != null && teleport.myOutTeleNumber != 0) {
            teleport = RNBoardControl.Instance.GetPartnerTeleport(true, teleport.myOutTeleNumber);
            if(blocks[teleport.x, teleport.y] == null) {
                isMoving = true;
                isMoved = true;
                lastMovingBlock = this;
                StartCoroutine(CoMoveDownForTeleportStage(GetPos(teleport.x, teleport.y), true));
                blocks[teleport.x, teleport.y] = this;
                blocks[_x, _y] = null;
                _x = teleport.x;
                _y = teleport.y;
            }
            else if(lastMovingBlock == this) {
                RNBoardControl.Instance.isTeleporting = false;
            }
        }
        else if(_y != 0) {
            int drop = 1;
            // Example: a piece at y = 5 with y = 4 and y = 3 empty and y = 2 taken. drop goes 1,
            // 2, 3, finds y = 2 taken, backs off to 2, and the piece moves to y = 3. Reaching row
            // 0 stops with drop = _y.
            while(true) {
                if(blocks[_x, _y - drop] != null) {
                    drop--;
                    break;
                }

                RNLayeredBlockControl layered = RNLayeredBlockControl.blocks[_x, _y - drop];
                if(layered != null) {
                    if(layered.BlockType == RNLayeredBlockControl.BLOCK_TYPE.CAGE || layered.BlockType == RNLayeredBlockControl.BLOCK_TYPE.EMPTY) {
                        drop--;
                        break;
                    }
                }

                if(_y - drop == 0) {
                    break;
                }
                drop++;
            }

            if(drop > 0) {
                lastMovingBlock = this;
                isMoving = true;
                isMoved = true;
                StartCoroutine(CoMoveDownForTeleportStage(GetPos(_x, _y - drop), false));
                blocks[_x, _y - drop] = this;
                blocks[_x, _y] = null;
                _y = _y - drop;
            }
            else if(lastMovingBlock == this) {
                RNBoardControl.Instance.isTeleporting = false;
            }
        }

        return isMoved;
    }

    /// <summary>
    /// Takes its own count in movingBlockCnt for the 0.18 s tween. Arrivals through a teleport
    /// start half a unit above the target. After landing it calls MoveDownForTeleportStage again,
    /// so a piece keeps falling and teleporting until it can't move.
    /// </summary>
    private IEnumerator CoMoveDownForTeleportStage(Vector3 targetPos, bool isFromInTeleport = false) {
        float BLOCK_DROP_SPEED = 0.18f;
        movingBlockCnt++;

        Vector3 from = targetPos;
        if(isFromInTeleport) {
            from.y += 0.5f;
            transform.localPosition = from;
        }

        HOTween.To(transform, BLOCK_DROP_SPEED, "localPosition", targetPos);
        BMSoundHelper.Play("block_down", false, 1f);
        yield return new WaitForSeconds(BLOCK_DROP_SPEED);

        transform.localPosition = targetPos;
        movingBlockCnt--;
        isMoving = false;
        MoveDownForTeleportStage();
        PriveLio.Diagnostics.Debugger.Assert(movingBlockCnt >= 0);
    }

    /// <summary>
    /// Steps are counted per frame, not per second: velocity gains 0.06 units each frame, so the
    /// motion speed follows the frame rate. The piece first rises to a quarter of the sprite height
    /// above from, then accelerates toward to with the upward velocity it still has, so it slows,
    /// turns and falls; both phases clamp to their end point.
    /// </summary>
    private IEnumerator CoMoveBlocksByVel(object[] param) {
        PriveLio.Diagnostics.Debugger.Assert(param != null, "RNBlockControl.CoMoveBlocksByVel : param is null");

        Vector3 from = (Vector3)param[0];
        Vector3 to = (Vector3)param[1];
        Vector3 vel = Vector3.zero;
        Vector3 pos = transform.localPosition;

        // jump up
        Vector3 jumpPos = from;
        jumpPos.y += blockImage.GetComponent<Renderer>().bounds.size.y * 0.25f;

        while(transform.localPosition.y < jumpPos.y) {
            vel += Vector3.up * 0.06f;
            pos += vel;
            Vector3 diff = pos - jumpPos;
            if(diff.y > 0f) {
                transform.localPosition = jumpPos;
            }
            else {
                transform.localPosition = pos;
            }
            yield return null;
        }

        // fall down
        pos = transform.localPosition;
        Vector3 offset = to - pos;
        offset.Normalize();

        while(to.y < transform.localPosition.y) {
            vel += offset * 0.06f;
            pos += vel;
            Vector3 diff = to - pos;
            if(diff.y > 0f) {
                transform.localPosition = to;
            }
            else {
                transform.localPosition = pos;
            }
            yield return null;
        }

        BMSoundHelper.Play("block_down", false, 1f);
        transform.localPosition = to;
        movingBlockCnt--;
        isMoving = false;
        PriveLio.Diagnostics.Debugger.Assert(movingBlockCnt >= 0);
    }

    /// <summary>
    /// Constant acceleration from rest over distance d in dur: d = ½·a·t² gives ACC = 2d / dur².
    /// Example: 1 unit in 0.5 s gives ACC 8 and an arrival speed of 4. A frame step can overshoot,
    /// hence the clamp, and the last assignment snaps to the target however the final frame ended.
    /// </summary>
    private IEnumerator CoMoveBlocksByTime(object[] param) {
        PriveLio.Diagnostics.Debugger.Assert(param != null, "RNBlockControl.CoMoveBlocksByTime : param is null");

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

        while(elp < dur) {
            vel += offset * (ACC * Time.deltaTime);
            pos += vel * Time.deltaTime;
            Vector3 diff = to - pos;
            // Clamps to 'to' once pos passes it on either axis, in the direction of the move.
            if(diff.x * offset.x < 0f || diff.y * offset.y < 0f) {
                transform.localPosition = to;
            }
            else {
                transform.localPosition = pos;
            }
            yield return null;
            elp += Time.deltaTime;
        }

        BMSoundHelper.Play("block_down", false, 1f);
        transform.localPosition = to;
        movingBlockCnt--;
        isMoving = false;
        PriveLio.Diagnostics.Debugger.Assert(movingBlockCnt >= 0);
    }

    /// <summary>
    /// Reset this instance for the pool.
    /// </summary>
    public override void Reset() {
        // Pool reset: the collider is enabled again, the coordinates are marked off-board, and the
        // idle and bomb sequences are killed. Every optional overlay is hidden, so the next Init
        // starts from a plain image.
        base.Reset();

        GetComponent<Collider>().enabled = true;
        _x = -1;
        _y = -1;

        if(penguinIdleSeq != null) {
            HOTween.Kill(penguinIdleSeq);
            penguinIdleSeq = null;
        }
        if(stardustNotMoveSeq != null) {
            HOTween.Kill(stardustNotMoveSeq);
            stardustNotMoveSeq = null;
        }
        if(bombIdleSeq != null) {
            HOTween.Kill(bombIdleSeq);
            bombIdleSeq = null;
        }
        if(bombDangerSeq != null) {
            HOTween.Kill(bombDangerSeq);
            bombDangerSeq = null;
        }

        blockImage.gameObject.SetActive(true);
        selected.gameObject.SetActive(false);
        coinSprite.gameObject.SetActive(false);
        ufoLight.SetActive(false);
        mysteryHatLight.SetActive(false);
        stateSprite.gameObject.SetActive(false);
        starDust.gameObject.SetActive(false);
        candyJar.gameObject.SetActive(false);
        limit.gameObject.SetActive(false);
        bombFire.SetActive(false);
        aniBlockImage.gameObject.SetActive(false);
        shine.gameObject.SetActive(false);
        cake.gameObject.SetActive(false);

        // Drops any registry membership the piece still has. RemoveMoveBomb, RemoveAurora and
        // RemoveFrozenStar also set life to 0.
        RemoveMoveBomb(false);
        RemoveShiningCube(false);
        RemoveAurora(false);
        RemoveFrozenStar(false);

        HOTween.Kill(blockImage.transform);
        blockImage.transform.localScale = Vector3.one;
        blockImage.transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        transform.localScale = Vector3.one * RNAccessOption.CELL_SCALE / 1.33f;
    }

    /// <summary>
    /// Gets the pop effect color.
    /// </summary>
    public Color GetPopEffectColor() {
        // Pop-effect tint per color. Colorless pieces, and any value outside 1–6, get white.
        if(ColorType == (int)BLOCK_COLOR.BLUE) {
            return new Color(28f/255f, 200f/255f, 1f, 1f);
        }
        if(ColorType == (int)BLOCK_COLOR.RED) {
            return new Color(1f, 79f/255f, 126f/255f, 1f);
        }
        if(ColorType == (int)BLOCK_COLOR.YELLOW) {
            return new Color(1f, 220f/255f, 31f/255f, 1f);
        }
        if(ColorType == (int)BLOCK_COLOR.GREEN) {
            return new Color(95f/255f, 241f/255f, 73f/255f, 1f);
        }
        if(ColorType == (int)BLOCK_COLOR.PURPLE) {
            return new Color(188f/255f, 108f/255f, 1f, 1f);
        }
        if(ColorType == (int)BLOCK_COLOR.ORANGE) {
            return new Color(1f, 132f/255f, 0f, 1f);
        }
        return Color.white;
    }

    /// <summary>
    /// Grid coordinates as a Point; off-board pieces give (-1, -1).
    /// </summary>
    public Point Point() {
        return new Point(X, Y);
    }

    /// <summary>
    /// Hint animation.
    /// </summary>
    public void HintAnimation(bool isPlay, int count) {
        // Pulses to 0.8× and back. Yoyo loops of count × 2 give count full pulses, each lasting 2
        // × AUTO_HINT_FREQ seconds. Stopping kills both tweeners and restores scale 1.
        float freq = RNAccessOption.AUTO_HINT_FREQ;
        Vector3 scale = Vector3.one;

        if(isPlay) {
            blockImage.transform.localScale = scale;
            selected.transform.localScale = scale;

            TweenParms tp = new TweenParms().Prop("localScale", scale * 0.8f).Loops(count * 2, LoopType.Yoyo);
            hintTweener = HOTween.To(blockImage.transform, freq, tp);
            hintTweener2 = HOTween.To(selected.transform, freq, tp);
        }
        else {
            if(hintTweener != null) {
                hintTweener.Kill();
            }
            if(hintTweener2 != null) {
                hintTweener2.Kill();
            }
            blockImage.transform.localScale = scale;
            selected.transform.localScale = scale;
        }
    }

    public static int GetMovingBlockCount() {
        return movingBlockCnt;
    }

    /// <summary>
    /// Forces the move counter to zero regardless of any coroutines still in flight.
    /// </summary>
    public static void SetInitBlockCount() {
        movingBlockCnt = 0;
    }

    /// <summary>
    /// 블럭 재생성 애니메이션
    /// </summary>
    public void AnimationRegeneration(float time) {
        // Grows the image from 0.1× to full size over time, and the selection frame over the next
        // interval of the same length, so a new piece pops in where the old one was.
        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);

        if(regenerationSeq != null) {
            HOTween.Kill(regenerationSeq);
        }

        blockImage.transform.localScale = Vector3.one * 0.1f;
        blockImage.transform.localPosition = Vector3.zero;
        selected.transform.localScale = Vector3.one * 0.1f;

        regenerationSeq = new Sequence();
        regenerationSeq.Append(HOTween.To(blockImage.transform, time, new TweenParms().Prop("localScale", Vector3.one)));
        regenerationSeq.Insert(time, HOTween.To(selected.transform, time, new TweenParms().Prop("localScale", Vector3.one)));
        regenerationSeq.Play();
    }

    /// <summary>
    /// Removes the block from the board and returns it to the pool.
    /// </summary>
    public void LogicalCrashBlock() {
        // Final step of every effect callback: vacates the cell if the piece still holds one,
        // drops it from the four registries (stopping bomb animations) and returns the object to
        // the pool.
        if(!HasOutRange(X, Y)) {
            blocks[X, Y] = null;
            _x = -1;
            _y = -1;
        }

        if(movebombs.Contains(this)) {
            StopAnimationBomb();
            movebombs.Remove(this);
        }
        if(shiningcubes.Contains(this)) {
            shiningcubes.Remove(this);
        }
        if(aurorabombs.Contains(this)) {
            StopAnimationBomb();
            aurorabombs.Remove(this);
        }
        if(frozenstars.Contains(this)) {
            frozenstars.Remove(this);
        }

        BMPool.Abandon(gameObject);
    }

    /// <summary>
    /// Stardust idle animation.
    /// </summary>
    public void AnimationStardustIdle() {
        // Loops the image along a curved figure eight around (0, 0.13), 0.1 units to each side,
        // every 2.5 s without end. Any regeneration pop is cancelled first and the scale fixed at
        // 1 so the two don't fight.
        if(stardustIdleTweener != null) {
            stardustIdleTweener.Kill();
        }
        if(regenerationSeq != null) {
            HOTween.Kill(regenerationSeq);
            blockImage.transform.localScale = Vector3.one;
        }

        Vector3 center = new Vector3(0f, 0.13f, 0f);
        Vector3[] path = new Vector3[] {
            center,
            new Vector3(center.x - 0.08f, center.y - 0.08f, center.z),
            new Vector3(center.x - 0.1f, center.y, center.z),
            new Vector3(center.x - 0.08f, center.y + 0.08f, center.z),
            center,
            new Vector3(center.x + 0.08f, center.y - 0.08f, center.z),
            new Vector3(center.x + 0.1f, center.y, center.z),
            new Vector3(center.x + 0.08f, center.y + 0.08f, center.z),
            center };

        blockImage.transform.localPosition = path[0];
        TweenParms tp = new TweenParms().Prop("localPosition", new PlugVector3Path(path, PathType.Curved)).Loops(-1).Ease(EaseType.Linear);
        stardustIdleTweener = HOTween.To(blockImage.transform, 2.5f, tp);
        // The blink loop started by OnEnable ended at once if the tween did not exist yet.
        StopCoroutine("CoAnimationStarDustEye");
        // Starting the blink loop again here lets it see the tween that now exists; the copy
        // started by OnEnable ended at once if the tween was missing.
        StartCoroutine("CoAnimationStarDustEye");
    }

    /// <summary>
    /// Bomb idle animation.
    /// </summary>
    public void AnimationBombIdle() {
        // Endless wobble between -10° and +10°, each half taking a random 0.5–0.7 s so bombs drift
        // out of step. The regeneration pop is cancelled first so it can't leave the scale
        // part-way.
        if(bombIdleSeq != null) {
            HOTween.Kill(bombIdleSeq);
        }
        if(regenerationSeq != null) {
            HOTween.Kill(regenerationSeq);
            blockImage.transform.localScale = Vector3.one;
        }

        float time = UnityEngine.Random.Range(0.5f, 0.7f);
        transform.localRotation = Quaternion.Euler(0f, 0f, -10f);

        bombIdleSeq = new Sequence(new SequenceParms().Loops(-1));
        bombIdleSeq.Insert(0.0f, gameObject.Rotate(20.0f, time));
        bombIdleSeq.Insert(time, gameObject.Rotate(-20.0f, time));
        bombIdleSeq.Play();
    }

    /// <summary>
    /// Started from OnEnable, when the piece's kind may not yet be set by Init; the loop runs only
    /// if the idle tween already exists at that time. AnimationStardustIdle starts it again once
    /// the tween exists.
    /// </summary>
    private IEnumerator CoAnimationStarDustEye() {
        // Blinks while the idle tween is alive: 1 s open, then 0.2 s on the _ani sprite. The color
        // is read once at the start, so a color change later keeps the old sprite names until the
        // loop is started again.
        if(BlockBlocker == BLOCK_BLOCKER.STARDUST_DARK) {
            while(stardustIdleTweener != null) {
                blockImage.spriteName = "stardust_dark";
                yield return new WaitForSeconds(1.0f);
                blockImage.spriteName = "stardust_dark_ani";
                yield return new WaitForSeconds(0.2f);
            }
        }
        else {
            string strColor = string.Empty;
            if(ColorType > 0) {
                strColor = ((RNBlockControl.BLOCK_COLOR)ColorType).ToString().ToLower();
            }

            while(stardustIdleTweener != null) {
                blockImage.spriteName = strColor == string.Empty ? "stardust" : "stardust_" + strColor;
                yield return new WaitForSeconds(1.0f);
                blockImage.spriteName = strColor == string.Empty ? "stardust_ani" : "stardust_" + strColor + "_ani";
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    /// <summary>
    /// 움직일 수 없는 블럭 애니메이션
    /// </summary>
    public void AnimationNotMove(bool isForce) {
        // Feedback when a piece can't move: stardust shakes, a moon grays out and shakes, and any
        // other piece shakes only when isForce is set.
        if(blockBlocker == BLOCK_BLOCKER.STARDUST) {
            AnimationStardustNotMove();
        }
        else if(blockType == BLOCK_TYPE.COMBINATION && blockCombination == BLOCK_COMBINATION.MOON) {
            AnimationMoonNotMove();
        }
        else if(isForce) {
            AnimationStardustNotMove();
        }
    }

    /// <summary>
    /// Squeezes to 0.9× over 0.1 s, then turns -10°, +20°, -20° and +10°, which sum to zero, ending
    /// at 0.45 s upright. The completion handler also resets scale and rotation before it runs the
    /// callback.
    /// </summary>
    public void AnimationStardustNotMove(Action callback = null) {
        if(stardustNotMoveSeq != null) {
            HOTween.Kill(stardustNotMoveSeq);
        }

        blockImage.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

        stardustNotMoveSeq = new Sequence(new SequenceParms().OnComplete(delegate() {
            blockImage.transform.localScale = Vector3.one;
            blockImage.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            if(callback != null) {
                callback();
            }
        }));

        TweenParms tp = new TweenParms().Prop("localScale", new Vector3(0.9f, 0.9f, 1f));
        stardustNotMoveSeq.Insert(0.0f, HOTween.To(blockImage.transform, 0.1f, tp));
        stardustNotMoveSeq.Insert(0.1f, blockImage.gameObject.Rotate(-10f, 0.05f));
        stardustNotMoveSeq.Insert(0.15f, blockImage.gameObject.Rotate(20f, 0.1f));
        stardustNotMoveSeq.Insert(0.25f, blockImage.gameObject.Rotate(-20f, 0.1f));
        stardustNotMoveSeq.Insert(0.35f, blockImage.gameObject.Rotate(10f, 0.05f));
        stardustNotMoveSeq.Play();
    }

    /// <summary>
    /// Grays the moon for the length of the shake, then SetSprite restores the picture for its
    /// current life.
    /// </summary>
    public void AnimationMoonNotMove() {
        if(life == 1) {
            blockImage.spriteName = "moon5_gray";
        }
        else {
            blockImage.spriteName = "moon1_gray";
        }

        AnimationStardustNotMove(delegate() {
            SetSprite();
        });
    }

    /// <summary>
    /// 달 결합 전 블럭 범위 체크
    /// </summary>
    public void CheckBlockRangeBeforeMoonCombination(GameObject target, Action callback) {
        // One step toward a full moon. Off-board pieces are ignored. Life drops by one, not below
        // 0, and for moons the code drops by one, not below 58. Example: code 59 at life 2 becomes
        // code 58 at life 1 and plays the half-moon step.
        if(HasOutRange(X, Y)) return;

        life = Mathf.Max(0, life - 1);
        if(blockCombination == BLOCK_COMBINATION.MOON) {
            blockNum = Mathf.Max(58, blockNum - 1);
            StartCoroutine(CoCombineMoon(target, callback));
        }
    }

    /// <summary>
    /// The collider stays off while the step plays. At life 0 the full moon either flies to the
    /// target or is recycled, and the callback then runs. With life left, the half-moon step plays
    /// and the collider comes back.
    /// </summary>
    private IEnumerator CoCombineMoon(GameObject target, Action callback) {
        GetComponent<Collider>().enabled = false;
        if(selected.gameObject.activeSelf) {
            Select(false);
        }

        BMSoundHelper.Play("fullmoon_sfx1", false, 1f);

        RNBlockCrash blockCrash = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        blockCrash.Init(transform.localPosition);
        blockCrash.PlayMoonMergeParticle(0.5f);

        if(life <= 0) {
            // A moon already showing this stage stops here, so the stage animation and its side
            // effects don't run twice.
            if(blockImage.spriteName == "moon9") {
                yield break;
            }

            aniBlockImage.Play("fullmoon");
            aniBlockImage.gameObject.SetActive(true);
            blockImage.spriteName = "moon9";
            yield return new WaitForSeconds(0.7f);
            aniBlockImage.gameObject.SetActive(false);

            if(HasOutRange(X, Y) || target == null) {
                LogicalCrashBlock();
                callback();
                yield break;
            }

            DestroyBlockerWithTargetCollecting(target.transform.position, target.transform.localScale.y, false, "fullmoon_sfx2");
            yield return new WaitForSeconds(0.1f);
            callback();
        }
        else {
            if(blockImage.spriteName == "moon5") {
                yield break;
            }

            // One half-moon step is counted down on the board through code 59 before the animation
            // plays.
            RNBoardControl.Instance.ReduceAliveCount(59);
            aniBlockImage.Play("halfmoon");
            aniBlockImage.gameObject.SetActive(true);
            blockImage.spriteName = "moon5";
            yield return new WaitForSeconds(0.7f);
            aniBlockImage.gameObject.SetActive(false);
            GetComponent<Collider>().enabled = true;
        }
    }

    /// <summary>
    /// Merges the combination.
    /// </summary>
    public void MergeCombination(Vector3 position) {
        // Merging piece: off-board pieces are ignored. The coroutine runs on TaskManager rather
        // than on this piece.
        if(HasOutRange(X, Y)) return;
        PriveLio.Diagnostics.Debugger.Assert(true, "RNBlockControl.MergeCombination : position is null");
        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);

        TaskManager.StartCoroutine(CoMergeCombination(position));
    }

    private IEnumerator CoMergeCombination(Vector3 position) {
        // Vacates the cell and sets life to 0 at once, then flies to position together with the
        // merge particles over 0.5 s and returns to the pool.
        blocks[X, Y] = null;
        _x = -1;
        _y = -1;
        life = 0;
        GetComponent<Collider>().enabled = false;

        if(selected.gameObject.activeSelf) {
            Select(false);
        }

        PriveLio.Diagnostics.Debugger.Assert(true, "RNBlockControl.CoMergeCombination : position is null");

        RNBlockCrash blockCrash = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        blockCrash.Init(transform.localPosition);
        blockCrash.PlayMoonMergeParticle(0.7f);

        yield return new WaitForSeconds(0.2f);
        blockCrash.PlayMove(new Vector3(position.x, position.y, position.z - 0.1f), 0.5f);
        HOTween.To(transform, 0.5f, "position", position);

        yield return new WaitForSeconds(0.5f);
        blockImage.gameObject.SetActive(false);
        LogicalCrashBlock();
    }

    /// <summary>
    /// Merge the specified position.
    /// </summary>
    public void Merge(Vector3 position) {
        // Plain merge: off-board pieces are ignored. The coroutine runs on TaskManager, as in
        // MergeCombination.
        if(HasOutRange(X, Y)) return;
        PriveLio.Diagnostics.Debugger.Assert(true, "RNBlockControl.Merge : position is null");
        PriveLio.Diagnostics.Debugger.Assert(blocks[X, Y] == this);

        TaskManager.StartCoroutine(CoMerge(position));
    }

    private IEnumerator CoMerge(Vector3 position) {
        // Vacates the cell at once, flies to position over 0.5 s, then hides the image and returns
        // to the pool.
        blocks[X, Y] = null;
        _x = -1;
        _y = -1;
        GetComponent<Collider>().enabled = false;

        if(selected.gameObject.activeSelf) {
            Select(false);
        }

        PriveLio.Diagnostics.Debugger.Assert(true, "RNBlockControl.CoMerge : position is null");
        HOTween.To(transform, 0.5f, "position", position);

        yield return new WaitForSeconds(0.5f);
        blockImage.gameObject.SetActive(false);
        LogicalCrashBlock();
    }

    /// <summary>
    /// Plays a circle particle over the piece without changing its state.
    /// </summary>
    public void PlayChangeEffect() {
        RNBlockCrash at = BMPool.GetItem("RNBlockCrash", transform.parent).GetComponent<RNBlockCrash>();
        at.Init(transform.localPosition);
        at.PlayCircleParticle();
    }

    /// <summary>
    /// 아이스팝 메이커, 버블피쉬 카운트다운. 다 되면 true
    /// </summary>
    public bool CountdownIcePopMakerAndBubbleFish() {
        // Steps the picture at life 2 and 1, and at 0 fires: life is reset to 3 and true is
        // returned. Life 3 changes nothing. With the board's letsMakeIceCream off and life at 0,
        // it returns false at once and life stays 0.
        bool isReady = false;
        if(!RNBoardControl.Instance.letsMakeIceCream && life == 0) {
            return isReady;
        }

        if(blockBlocker == BLOCK_BLOCKER.ICEPOP_MAKER) {
            switch(life) {
                case 2:
                    blockImage.spriteName = "icepopmaker_1";
                    break;
                case 1:
                    blockImage.spriteName = "icepopmaker_2";
                    break;
                case 0:
                    blockImage.spriteName = "icepopmaker_0";
                    life = 3;
                    isReady = true;
                    break;
            }
        }
        else if(blockBlocker == BLOCK_BLOCKER.BUBBLEFISH) {
            switch(life) {
                case 2:
                    blockImage.spriteName = "bubblefish_1";
                    break;
                case 1:
                    blockImage.spriteName = "bubblefish_2";
                    break;
                case 0:
                    blockImage.spriteName = "bubblefish_0";
                    life = 3;
                    isReady = true;
                    break;
            }
        }

        return isReady;
    }

    /// <summary>
    /// Both kinds start the same coroutine. isMakingIceCream is raised only if it is not already
    /// set, so overlapping makers schedule a single reset 1.5 s later.
    /// </summary>
    public void MakeBubbleOrIceCream() {
        if(blockBlocker == BLOCK_BLOCKER.ICEPOP_MAKER) {
            StartCoroutine(CoChange3BlocksToIceCreamOrBubble());
            if(!RNBoardControl.Instance.isMakingIceCream) {
                RNBoardControl.Instance.isMakingIceCream = true;
                Invoke("SetIsMakingIceCreamFalse", 1.5f);
            }
        }
        else {
            StartCoroutine(CoChange3BlocksToIceCreamOrBubble());
            if(!RNBoardControl.Instance.isMakingIceCream) {
                RNBoardControl.Instance.isMakingIceCream = true;
                Invoke("SetIsMakingIceCreamFalse", 1.5f);
            }
        }
    }

    /// <summary>
    /// Up to three shots 0.1 s apart, each taking the next target from the board's shared queue.
    /// The sprite name of the shot depends on the maker kind.
    /// </summary>
    private IEnumerator CoChange3BlocksToIceCreamOrBubble() {
        string fakeBlockName;
        if(blockBlocker == BLOCK_BLOCKER.ICEPOP_MAKER) {
            fakeBlockName = "icecream2";
        }
        else {
            fakeBlockName = "bubble";
        }

        for(int i = 0; i < 3; i++) {
            // Targets that have left the board since the queue was filled are skipped.
            while(RNBoardControl.Instance.normalBlockQueue4Makers.Count != 0 && HasOutRange(RNBoardControl.Instance.normalBlockQueue4Makers.Peek().X, RNBoardControl.Instance.normalBlockQueue4Makers.Peek().Y)) {
                RNBoardControl.Instance.normalBlockQueue4Makers.Dequeue();
            }
            if(RNBoardControl.Instance.normalBlockQueue4Makers.Count != 0) {
                RNBlockControl changeTarget = RNBoardControl.Instance.normalBlockQueue4Makers.Dequeue();

                if(blockBlocker == BLOCK_BLOCKER.ICEPOP_MAKER) {
                    // Ice cream needs a plain block, so a target of another kind is swapped for
                    // the first plain block in the queue, or the shot is skipped when there is
                    // none.
                    changeTarget = GetNormalBlockForIceCreamMaker(changeTarget);
                    if(changeTarget != null) {
                        RNBlockControl fakeBlock = BMPool.GetItem("RNBlock", transform.parent).GetComponent<RNBlockControl>();
                        fakeBlock.blockImage.spriteName = fakeBlockName;
                        fakeBlock.ShootIceCream(gameObject.transform.localPosition, changeTarget, fakeBlockName);
                    }
                }
                else if(blockBlocker == BLOCK_BLOCKER.BUBBLEFISH) {
                    // A bubble is a pooled layered piece shot at the target, whatever kind the
                    // target is.
                    RNLayeredBlockControl fakeLayer = BMPool.GetItem("RNLayeredBlock", transform.parent).GetComponent<RNLayeredBlockControl>();
                    fakeLayer.image.spriteName = fakeBlockName;
                    fakeLayer.ShootBubble(gameObject.transform.localPosition, changeTarget, fakeBlockName);
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    private RNBlockControl GetNormalBlockForIceCreamMaker(RNBlockControl changeTarget) {
        // Returns changeTarget when it is a plain block. Otherwise changeTarget goes back on the
        // tail and the queue is scanned once: each non-plain candidate is queued again, and the
        // first plain block is taken out and returned. Example: queue [A(blocker), B(block)] with
        // target T(blocker) gives count 2, queue [A, B, T]; A is queued again, B is returned, and
        // the queue ends as [T, A].
        if(changeTarget.blockType == BLOCK_TYPE.BLOCK) {
            return changeTarget;
        }

        int count = RNBoardControl.Instance.normalBlockQueue4Makers.Count;
        RNBoardControl.Instance.normalBlockQueue4Makers.Enqueue(changeTarget);

        RNBlockControl candidate = new RNBlockControl();
        for(; count > 0; count--) {
            candidate = RNBoardControl.Instance.normalBlockQueue4Makers.Dequeue();
            if(candidate.blockType == BLOCK_TYPE.BLOCK) {
                break;
            }
            RNBoardControl.Instance.normalBlockQueue4Makers.Enqueue(candidate);
            candidate = null;
        }
        return candidate;
    }

    private void ShootIceCream(Vector3 startPos, RNBlockControl target, string sprite_Name, Action callback = null) {
        // Fake piece flight: 0.4 s to a point half a unit left and down, then 0.4 s to the target,
        // squashing to 0.3× from 0.6 s, popping to 1.25× at 0.8 s and settling back to 1× by 1.1
        // s, after which it returns to the pool.
        Vector3 targetPos = GetPos(target._x, target._y);
        gameObject.transform.localPosition = startPos;
        blockImage.gameObject.SetActive(true);
        blockImage.spriteName = sprite_Name;
        targetPos.z -= 1.5f;
        startPos.z -= 1.5f;

        Sequence seq = new Sequence(new SequenceParms().OnComplete(delegate() {
            BMPool.Abandon(gameObject);
        }));

        Vector3 upPos = startPos;
        upPos.y -= 0.5f;
        upPos.x -= 0.5f;

        TweenParms tp = new TweenParms().Prop("localPosition", upPos).Ease(EaseType.EaseOutSine);
        seq.Insert(0.0f, HOTween.To(gameObject.transform, 0.4f, tp));

        tp = new TweenParms().Prop("localPosition", targetPos).Ease(EaseType.EaseInOutQuad).OnComplete(delegate() {
            // On arrival the target is given code 32 by Init in its own cell, an ICECREAM2 blocker
            // with life 1.
            target.Init(target._x, target._y, 32, 0);
        });
        seq.Insert(0.4f, HOTween.To(gameObject.transform, 0.4f, tp));

        tp = new TweenParms().Prop("localScale", Vector3.one * 0.3f);
        seq.Insert(0.6f, HOTween.To(gameObject.transform, 0.2f, tp));

        tp = new TweenParms().Prop("localScale", Vector3.one * 1.25f);
        seq.Insert(0.8f, HOTween.To(gameObject.transform, 0.1f, tp));

        tp = new TweenParms().Prop("localScale", Vector3.one);
        seq.Insert(0.9f, HOTween.To(gameObject.transform, 0.2f, tp));

        seq.Play();
    }

    /// <summary>
    /// Ends the 1.5 s making window and has the board refresh its block state before the flag is
    /// cleared.
    /// </summary>
    public void SetIsMakingIceCreamFalse() {
        RNBoardControl.Instance.SetBlockState();
        RNBoardControl.Instance.isMakingIceCream = false;
    }

    /// <summary>
    /// Values 1–4 equal the piece code - 30 (see Init). SetSprite's default branch draws the
    /// lower-case member name, so renaming a member changes which sprite it looks for.
    /// </summary>
    public enum BLOCK_BLOCKER {
        NONE = 0,
        ICECREAM = 1,
        ICECREAM2 = 2,
        JOLLYFISH1 = 3,
        JOLLYFISH2 = 4,
        STARDUST = 5,
        MOVEBOMB = 6,
        SHININGCUBE = 7,
        AURORABOMB = 8,
        FROZENSTAR = 9,
        GINGERMAN = 10,
        CANDYJAR = 11,
        MYSTERYHAT = 12,
        CAKE = 13,
        GINGERMAN_WHITE = 14,
        FREEZER = 15,
        POPCORN = 16,
        JOLLYFISH3 = 17,
        STARDUST_DARK = 18,
        BEADS_ICECREAM = 19,
        ICEPOP_MAKER = 20,
        BUBBLEFISH = 21,
        COLOR_CAKE = 22,
    }

    /// <summary>
    /// Shared by plain-block codes 1–6 and every color offset. Sprite names use the lower-case name
    /// or its first letter, which differs for each color (b, r, p, y, g, o).
    /// </summary>
    public enum BLOCK_COLOR {
        NONE = 0,
        BLUE = 1,
        RED = 2,
        PURPLE = 3,
        YELLOW = 4,
        GREEN = 5,
        ORANGE = 6,
    }

    public enum BLOCK_COMBINATION {
        NONE = 0,
        MOON = 1,
    }

    /// <summary>
    /// Values 1–3 equal item code - 20. UFO is assigned directly for codes 24–29.
    /// </summary>
    public enum BLOCK_ITEM {
        NONE = 0,
        SHOOTINGSTAR_COL = 1,
        SHOOTINGSTAR_ROW = 2,
        BIGBANG = 3,
        UFO = 4,
    }

    /// <summary>
    /// Top-level kind that Init and GetBlockType derive from the code. SetSprite and Crash branch
    /// on it before they look at the blocker or item kind.
    /// </summary>
    public enum BLOCK_TYPE {
        NONE = 0,
        BLOCK = 1,
        PENGUIN = 2,
        ITEM = 3,
        BLOCKER = 4,
        COMBINATION = 5,
    }
}
