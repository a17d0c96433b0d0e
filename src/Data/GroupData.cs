namespace Data
{
    /// <summary>
    /// A row of the episode map: the episodes at <c>episodeIndex</c> in Root.episodePackage.
    /// </summary>
    public class GroupData
    {
        public int num;
        public string name;
        public string display;
        public int[] episodeIndex;
        public string key;

        /// <summary>The player's save of this group, attached by DataContainer.</summary>
        public Record record;

        /// <summary>Saves <see cref="record"/> under <see cref="key"/>.</summary>
        public void SaveContext()
        {
            DataContainer<Root>.SaveRecord(key, record);
        }

        public class Record
        {
            public bool isOpen;
        }
    }
}
