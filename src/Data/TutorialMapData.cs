/*
 * An episode's tutorial board: its blocker missions, tap limit and three cell maps.
 */
namespace Data
{
    public class TutorialMapData
    {
        public string blockerMissions;
        public int touchLimit;
        public byte[] map;
        public byte[] layeredMap;
        public byte[] blockerlifeMap;
    }
}
