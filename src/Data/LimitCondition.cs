/*
 * A stage's tap and time limits, plus a key.
 */
namespace Data
{
    public class LimitCondition
    {
        public int touchLimit;
        public int timeLimit;
        public string key;
    }
}
