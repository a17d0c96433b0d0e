namespace Data
{
    /// <summary>
    /// One goal of an RN level: <c>detailType</c> is the block code (CRUSH_BLOCK, GENERATE_BOMB) or
    /// the layer code (CRUSH_LAYER) to crush, <c>targetValue</c> how many.
    /// </summary>
    public class RNGoal
    {
        public int type;
        public int detailType;
        public bool isOnce;
        public bool isAccumulation;
        public int targetValue;
        public bool allowMultiColor;
        public string key;

        /// <summary>The stored <see cref="type"/> as a <see cref="GOAL_TYPE"/>.</summary>
        public GOAL_TYPE Type
        {
            get { return (GOAL_TYPE)type; }
        }
    }
}
