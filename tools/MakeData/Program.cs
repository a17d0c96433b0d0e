// Writes the game's data files, Resources/Data/RootA.bytes and RootB.bytes (the same data), with
// the game's own DataBuilder. Run from the repository: dotnet run --project tools/MakeData
using System.IO;
using System.Linq;
using Data;

var root = new Root
{
    gameData = new GameData
    {
        // (touch count, slots of 100) pairs for the classic generator; the rest of the slots are
        // random boards.
        generatorParam = new[] { 6, 2, 12, 5, 18, 10, 25, 10, 30, 10, 35, 15, 39, 10, 50, 5 },
        // A new player's stages 1-9 of episode 0: a board made to clear in that many touches, or a
        // random board (0; stage 1, so a first game can end below its target in a few taps).
        newbiePack = new[] { 0, 10, 12, 14, 16, 18, 20, 22, 24 },
        key = "gameData",
    },
    modeData = new ModeData
    {
        puzzle = new[]
        {
            Puzzle(1, Picture(10, "1111122222",
                                  "1111122222")),
            Puzzle(2, Picture(10, "4444444444",
                                  "3333333333",
                                  "2222222222",
                                  "1111111111")),
            Puzzle(3, null, color: 3, touch: 6),
            Puzzle(4, null, color: 4, touch: 10, special: true),
        },
        key = "modeData",
    },
    // The episodes sit at the indexes the game's tables give them (LeaderBoardReporter's best-stage
    // boards, BoardControl's rules by episode number): 0 the classic score game, open; 7 the ice
    // creams, locked behind stage 2 of episode 0, with ice-cream cells (code 31) among the
    // generated colours, one layout per blocker count of EpisodeHelper's ice-cream table. The
    // others are hidden: in no group, never open.
    episodePackage = new[] { "classic", "3poppingstar", "bonusmatch", "penguinrescue", "shootingstar", "bigbang", "ufo",
                             "icecream", "jollyfish", "stardust1", "bubble", "stardust2", "movebomb", "cage", "shiningcube",
                             "colorstardust", "fullmoon", "aurorabomb", "frozenstar", "varietypopstar" }
        .Select((name, n) => new EpisodePackage { num = n, name = name, isHidden = true, isLocked = true, key = "episode" + n })
        .ToArray(),
    groupData = new[]
    {
        new GroupData { num = 0, name = "group0", display = "Classic", episodeIndex = new[] { 0, 7 }, key = "group0" },
    },
    levelData = new[]
    {
        // Goals: 20 blue blocks (code 1); the 9 ice creams (31) of the bottom row; the 18 bubbles
        // (layer 1) of the two bottom rows and 15 red blocks (2).
        Level(1, 12, 20, new[] { 1000, 2500, 4000 }, new[] { Goal(GOAL_TYPE.CRUSH_BLOCK, 1, 20) }),
        Level(2, 15, 20, new[] { 1500, 3000, 4500 }, new[] { Goal(GOAL_TYPE.CRUSH_BLOCK, 31, 9) },
              blocker: Bottom(9, 9, 31)),
        Level(3, 18, 25, new[] { 2000, 3500, 5000 },
              new[] { Goal(GOAL_TYPE.CRUSH_LAYER, 1, 18), Goal(GOAL_TYPE.CRUSH_BLOCK, 2, 15) },
              layer: Bottom(9, 18, 1)),
        // The 8 lives of a cake (any of its pieces, 71-74), on dealt colours (0) but for column 4
        // and its neighbours: four blues under the teleport. Cake, teleports and items are below.
        Level(4, 0, 20, new[] { 1000, 2000, 3000 }, new[] { Goal(GOAL_TYPE.CRUSH_BLOCK, 71, 8) },
              blocker: Picture(9, "000020000",
                                  "000030000",
                                  "000050000",
                                  "000000000",
                                  "000000000",
                                  "000315000",
                                  "000213000",
                                  "000512000",
                                  "000312000")),
    },
};

var classic = root.episodePackage[0];
(classic.display, classic.isScoreGame, classic.isHidden, classic.isLocked) = ("Classic", true, false, false);
var icecream = root.episodePackage[7];
(icecream.display, icecream.isClearBlockerGame, icecream.isRegeneration, icecream.isHidden) = ("Ice Cream", true, true, false);
(icecream.episodeNumForUnlock, icecream.clearStageForUnlock) = (0, 2);
icecream.blockerMapData = new[] { 8, 10, 13, 14, 15, 18, 20, 21, 24, 25, 26, 28, 30, 34, 35, 36, 38, 40, 42, 45, 48, 50, 55, 60 }
    .Select(n => new BlockerMapData { difficulty = n, mapDatas = new[] { new MapData { blockerCount = n, mapData = Bottom(10, n, 31) } } })
    .ToArray();
// Level 4: a cake on the two bottom rows of columns 6-7 (71 top right, 74 to its left, 72 and 73
// below, as the level editor lays it); a teleport pair in column 4, out-cell (4,6) over two
// no-cell (layer 3) cells to in-cell (4,3); all five items allowed.
var level4 = root.levelData[3];
(level4.blocker.mapData[7 * 9 + 1], level4.blocker.mapData[6 * 9 + 1], level4.blocker.mapData[7 * 9], level4.blocker.mapData[6 * 9]) = (71, 74, 72, 73);
level4.goal[0].allowMultiColor = true;
level4.layer.mapData[4 * 9 + 4] = level4.layer.mapData[4 * 9 + 5] = 3;
level4.inTelePorterMap.mapData[4 * 9 + 3] = level4.outTelePorterMap.mapData[4 * 9 + 6] = 1;
level4.item = new RNItem { isHammer = true, isRowBreaker = true, isColBreaker = true, isUfo = true, isPaint = true, key = "level4.item" };

var dir = Directory.GetCurrentDirectory();
while (!File.Exists(Path.Combine(dir, "Game.csproj")))
    dir = Path.GetDirectoryName(dir);
foreach (var name in new[] { "RootA", "RootB" })
{
    var path = Path.Combine(dir, "Resources", "Data", name + ".bytes");
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    using (var file = File.Create(path))
        new DataBuilder().Serialize(file, root);
    System.Console.WriteLine(path + ": " + new FileInfo(path).Length + " bytes");
}

// A size x size map, column-major from the bottom, drawn as rows from the top down to row 0;
// digits are cell codes, rows not drawn are 0.
static byte[] Picture(int size, params string[] rows)
{
    var map = new byte[size * size];
    for (int i = 0; i < rows.Length; i++)
        for (int x = 0; x < size; x++)
            map[x * size + rows.Length - 1 - i] = (byte)(rows[i][x] - '0');
    return map;
}

// A size x size map whose `count` bottom-most cells, row by row, hold `code`.
static byte[] Bottom(int size, int count, byte code)
{
    var map = new byte[size * size];
    for (int k = 0; k < count; k++)
        map[k % size * size + k / size] = code;
    return map;
}

static Puzzle Puzzle(int stage, byte[] map, int color = 0, int touch = 0, bool special = false)
{
    var key = "puzzle" + stage;
    return new Puzzle
    {
        stage = stage,
        mapGenerated = map != null,
        mapData = map,
        createCondition = map != null ? null
            : new CreateCondition { color = color, touch = touch, key = key + ".create" },
        specialStage = special,
        key = key,
    };
}

static RNGoal Goal(GOAL_TYPE type, int detailType, int targetValue)
{
    return new RNGoal { type = (int)type, detailType = detailType, targetValue = targetValue };
}

// An RN level on the generator's board of five colours (four after more than four fails in a
// row), with 81-cell maps: blocker codes (0 = a dealt colour), layer codes, no lives or teleports.
static LevelData Level(int stage, int touch, int touchLimit, int[] stars, RNGoal[] goals,
                       byte[] blocker = null, byte[] layer = null)
{
    var key = "level" + stage;
    for (int i = 0; i < goals.Length; i++)
        goals[i].key = key + ".goal" + i;
    return new LevelData
    {
        stage = stage,
        isRegeneration = true,
        goal = goals,
        limitCondition = new LimitCondition { touchLimit = touchLimit, key = key + ".limit" },
        easyRegenProbability = new RegenProbability
        {
            blue = 25, red = 25, purple = 25, yellow = 25, key = key + ".easy",
        },
        normalRegenProbability = new RegenProbability
        {
            blue = 20, red = 20, purple = 20, yellow = 20, green = 20, key = key + ".normal",
        },
        starTakeCondition = new StarTakeCondition
        {
            oneStar = stars[0], twoStar = stars[1], threeStar = stars[2], key = key + ".stars",
        },
        createCondition = new CreateCondition { color = 5, touch = touch, key = key + ".create" },
        blocker = new MapData { mapData = blocker ?? new byte[81] },
        layer = new MapData { mapData = layer ?? new byte[81] },
        blockerLife = new MapData { mapData = new byte[81] },
        simpleShiningCubeColorList = new[] { 0, 1 },
        inTelePorterMap = new MapData { mapData = new byte[81] },
        outTelePorterMap = new MapData { mapData = new byte[81] },
        key = key,
    };
}
