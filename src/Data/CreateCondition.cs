namespace Data
{
    /// <summary>
    /// How a board is generated: <c>color</c> colours, solvable in <c>touch</c> taps (0 = random
    /// board).
    /// </summary>
    public class CreateCondition
    {
        public int color;
        public int touch;
        public string key;
    }
}
