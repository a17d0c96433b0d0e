namespace Data
{
    /// <summary>
    /// The layouts of one blocker count: <c>difficulty</c> holds that count (EpisodeHelper keys its
    /// map table by it).
    /// </summary>
    public class BlockerMapData
    {
        public int difficulty;
        public MapData[] mapDatas;
    }
}
