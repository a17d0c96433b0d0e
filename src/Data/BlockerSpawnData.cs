namespace Data
{
    /// <summary>Spawns blockers of one kind on an RN board while it is played.</summary>
    public class BlockerSpawnData
    {
        public int blockNum;
        public int minAlive;
        public int maxAlive;
        public int spawnInterval;
        public int spawnCount;
        public int minLife;
        public int maxLife;
        public bool[] isSpawnColumn;
        public bool allowMultiColor;
        public bool limitIsGoal;
        public int spawnLimit;
        public bool isUseAllRow;

        /// <summary>
        /// The stored <see cref="blockNum"/> (the game reads and rewrites it under this name).
        /// </summary>
        public int BlockNum
        {
            get { return blockNum; }
            set { blockNum = value; }
        }
    }
}
