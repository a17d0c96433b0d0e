namespace Data
{
    /// <summary>
    /// A board layout: one byte per cell, column-major (x * height + y, y = 0 at the bottom).
    /// </summary>
    public class MapData
    {
        public int blockerCount;
        public byte[] mapData;
    }
}
