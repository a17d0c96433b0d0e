namespace Data
{
    /// <summary>
    /// An RN level. Its 81-cell maps: <c>blocker</c> (0 = a dealt colour, 7 = empty, else that
    /// block code), <c>layer</c> (3 = no cell), <c>blockerLife</c> and the teleport maps.
    /// </summary>
    public class LevelData
    {
        public int stage;
        public RNItem item;
        public bool isRegeneration;
        public RNGoal[] goal;
        public LimitCondition limitCondition;
        public RegenProbability easyRegenProbability;
        public RegenProbability normalRegenProbability;
        public StarTakeCondition starTakeCondition;
        public CreateCondition createCondition;
        public bool isSpecialStage;
        public MapData blocker;
        public MapData layer;
        public MapData blockerLife;
        public BlockerSpawnData[] blockerSpawnDataArray;
        public bool isSimpleShiningCube;
        public int[] simpleShiningCubeColorList;
        public MapData inTelePorterMap;
        public MapData outTelePorterMap;
        public string key;

        /// <summary>The player's save of this level, attached by DataContainer.</summary>
        public Record record;

        /// <summary>
        /// Failed tries in a row (kept in the record); more than 4 deal the easy colours.
        /// </summary>
        public int StraightFailCount
        {
            get { return record.straightFailCount; }
        }

        /// <summary>Saves <see cref="record"/> under <see cref="key"/>.</summary>
        public void SaveContext()
        {
            DataContainer<Root>.SaveRecord(key, record);
        }

        public class Record
        {
            /// <summary>
            /// A new player has every level locked; the level list opens the first.
            /// </summary>
            public bool locked = true;
            public bool isClear;
            public int starCount;
            public int straightFailCount;

            // The level's starting board, as comma-separated cell codes.
            public string stageBakedBlocks;
            public string stageBakedLayeredBlocks;
            public string stageBakedBlockerLifes;
        }
    }
}
