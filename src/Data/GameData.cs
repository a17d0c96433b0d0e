namespace Data
{
    public class GameData
    {
        /// <summary>
        /// Pairs (generator touch count, slots of 100 in the classic generator queue).
        /// </summary>
        public int[] generatorParam;
        /// <summary>
        /// Generator touch counts of the first nine classic stages for a new player.
        /// </summary>
        public int[] newbiePack;
        public string key;

        /// <summary>The player's global save, attached by DataContainer.</summary>
        public SaveData record;

        /// <summary>Saves <see cref="record"/> under <see cref="key"/>.</summary>
        public void SaveContext()
        {
            DataContainer<Root>.SaveRecord(key, record);
        }
    }
}
