namespace Data
{
    /// <summary>The game's static data, as DataContainer&lt;Root&gt;.Data loads it.</summary>
    public class Root
    {
        public GameData gameData;
        public ModeData modeData;
        public EpisodePackage[] episodePackage;
        public GroupData[] groupData;
        public LevelData[] levelData;
    }
}
