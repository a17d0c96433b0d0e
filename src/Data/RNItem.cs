/*
 * Flags for the items an RN level enables (LevelData.item), plus a key.
 */
namespace Data
{
    public class RNItem
    {
        public bool isHammer;
        public bool isRowBreaker;
        public bool isColBreaker;
        public bool isUfo;
        public bool isPaint;
        public string key;
    }
}
