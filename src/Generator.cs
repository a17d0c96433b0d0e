/// <summary>
/// The classic board's generator: RNGenerator's algorithm run on the 10 x 10 board.
/// </summary>
public static class Generator
{
    public static int SX = 10;
    public static int SY = 10;

    public static byte[] Make(int maxVal, int numTouch, bool perfect)
    {
        int sx = RNGenerator.SX, sy = RNGenerator.SY, sxy = RNGenerator.SXY;
        RNGenerator.SX = SX;
        RNGenerator.SY = SY;
        RNGenerator.SXY = SX * SY;
        try
        {
            return RNGenerator.Make(maxVal, numTouch, perfect);
        }
        finally
        {
            RNGenerator.SX = sx;
            RNGenerator.SY = sy;
            RNGenerator.SXY = sxy;
        }
    }
}
