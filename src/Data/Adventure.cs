/*
 * One adventure stage: its limits, star scores, goals, board generation and items, plus a key.
 */
namespace Data
{
    public class Adventure
    {
        public int stage;
        public LimitCondition limitCondition;
        public StarTakeCondition starTakeCondition;
        public Goal goal;
        public CreateCondition createCondition;
        public Item item;
        public bool specialStage;
        public string key;
    }
}
