namespace Data
{
    /// <summary>The scores that earn one, two and three stars.</summary>
    public class StarTakeCondition
    {
        public int oneStar;
        public int twoStar;
        public int threeStar;
        public bool isMove;
        public bool isTime;
        public string key;
    }
}
