/*
 * The adventure and puzzle stage lists of Root.modeData, plus a key.
 */
namespace Data
{
    public class ModeData
    {
        public Adventure[] adventure;
        public Puzzle[] puzzle;
        public string key;
    }
}
