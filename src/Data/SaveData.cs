namespace Data
{
    /// <summary>
    /// The player's global save (GameData.record). The fields from bakedBlocks to gameOverCnt are
    /// the single-episode save of old versions, moved into episode 0 by Director.DataMigration.
    /// </summary>
    public class SaveData
    {
        public byte[] bakedBlocks;
        /// <summary>"" when empty: the migration moves any other value, null included.</summary>
        public string stageBakedBlocks = "";
        public int usedTime;
        public int usedTouchCnt;
        public int[] usedItems;
        public int upgradeLevel;
        public string lastGameOverStage;
        public int stage;
        public int score;
        public int bestScore;
        public int bestStage;
        public int gameOverCnt;
        public int bestBlockCount;

        public int sessionCnt;
        /// <summary>-2 until Director computes it from the cleared RN levels.</summary>
        public int bestLevel_Classic = -2;
        /// <summary>A tap crushes its group at once (the settings' one-touch option, on for a new player).</summary>
        public bool enableOneTouch = true;
        public int rnTotalStarCount;
        public int totalPuzzleClearCount;
        public int totalPuzzleScore;
        public int bestPuzzleStage;
        public int bestAdventureStage;
        public int totalAdventureStarCount;
    }
}
