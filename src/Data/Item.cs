/*
 * Flags for the items a stage enables (Adventure.item), plus a key.
 */
namespace Data
{
    public class Item
    {
        public bool isTimePlus;
        public bool isTouchPlus;
        public bool isPaint;
        public bool isSnowMan;
        public string key;
    }
}
