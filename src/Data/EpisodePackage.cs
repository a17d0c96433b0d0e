namespace Data
{
    /// <summary>
    /// A classic-board episode. The game takes <c>num</c> for its index in Root.episodePackage and
    /// gives some numbers rules of their own (e.g. 1: groups of three, 2 and 3: bonus match).
    /// </summary>
    public class EpisodePackage
    {
        public int num;
        public string name;
        public string display;
        public bool isLocked;
        public int episodeNumForUnlock;
        public int clearStageForUnlock;
        public string iap;
        public int itemLevel;
        public bool isRegeneration;
        public bool isScoreGame;
        public bool isClearBlockerGame;
        public bool isClearLayeredBlockGame;
        public bool isGenerateBomb;
        public TutorialMapData tutorialMapData;
        public BlockerMapData[] blockerMapData;
        public BlockerMapData[] layerMapData;
        public BlockerMapData[] blockerLifeMapData;
        public string description;
        public bool isHidden;
        public string key;

        /// <summary>The player's save of this episode, attached by DataContainer.</summary>
        public Record record;

        /// <summary>Saves <see cref="record"/> under <see cref="key"/>.</summary>
        public void SaveContext()
        {
            DataContainer<Root>.SaveRecord(key, record);
        }

        public class Record
        {
            public bool isOpen;
            public bool isEntered;
            public int bestScore;
            public int bestStage;
            public int bestBlockCount;
            public int gameOverCnt;
            public int upgradeLevel;
            public string lastGameOverStage;

            // The game in progress, offered for resume.
            public int score;
            public int stage;
            public int stageScore;
            public int usedTime;
            public int usedTouchCnt;
            public int[] usedItems;
            public byte[] bakedBlocks;
            public byte[] bakedLayeredBlocks;
            public byte[] bakedBlockerLifes;

            // The stage's starting board, as comma-separated cell codes.
            public string stageBakedBlocks;
            public string stageBakedLayeredBlocks;
            public string stageBakedBlockerLifes;

            // The stage's map pick and blocker mission ("type,target,count").
            public int prevMoveCountIndex;
            public int prevBlockerCountIndex;
            public int mapNum;
            public int generatorTouchCnt;
            public int removeBlockerCount;
            public string blockerMissions;
            public Goal goal;
        }
    }
}
