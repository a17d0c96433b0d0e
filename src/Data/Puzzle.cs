namespace Data
{
    /// <summary>
    /// A classic puzzle stage: the stored 100-cell <c>mapData</c> when <c>mapGenerated</c>, else a
    /// board made from <c>createCondition</c>.
    /// </summary>
    public class Puzzle
    {
        public int stage;
        public bool mapGenerated;
        public byte[] mapData;
        public CreateCondition createCondition;
        public bool specialStage;
        public string key;

        /// <summary>The player's save of this stage, attached by DataContainer.</summary>
        public Record record;

        /// <summary>Saves <see cref="record"/> under <see cref="key"/>.</summary>
        public void SaveContext()
        {
            DataContainer<Root>.SaveRecord(key, record);
        }

        public class Record
        {
            /// <summary>
            /// A new player has every stage locked; the stage list opens the first.
            /// </summary>
            public bool locked = true;
        }
    }
}
