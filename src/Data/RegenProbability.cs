namespace Data
{
    /// <summary>Weights of the six RN colours, in block-code order 1..6.</summary>
    public class RegenProbability
    {
        public int blue;
        public int red;
        public int purple;
        public int yellow;
        public int green;
        public int orange;
        public string key;
    }
}
