/*
 * Block counts per colour and a target score. PlaySceneHandler.OpenGoals fills them from the open
 * goals: chains, accumulation goals and score, with 0 where a goal is missing or done.
 */
namespace Data
{
    public class Goal
    {
        public int redBlock;
        public int yellowBlock;
        public int greenBlock;
        public int blueBlock;
        public int purpleBlock;
        public int accumulationRedBlock;
        public int accumulationYellowBlock;
        public int accumulationGreenBlock;
        public int accumulationBlueBlock;
        public int accumulationPurpleBlock;
        public int targetScore;
        public string key;
    }
}
