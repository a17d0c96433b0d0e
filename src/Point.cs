/// <summary>
/// A board cell. The board code reads x/y and the level editor X/Y: one value under both names.
/// </summary>
public struct Point
{
    public int x;
    public int y;

    public Point(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public int X { get { return x; } }
    public int Y { get { return y; } }
}
