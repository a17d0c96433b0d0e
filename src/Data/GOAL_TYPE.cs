namespace Data
{
    /// <summary>
    /// What an RN level goal asks for; stored in the data as the int <see cref="RNGoal.type"/>.
    /// </summary>
    public enum GOAL_TYPE
    {
        NONE,
        SCORE,
        CRUSH_BLOCK,
        CRUSH_LAYER,
        GENERATE_BOMB,
    }
}
