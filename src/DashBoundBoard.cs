using UnityEngine;

/// <summary>
/// The dashed border drawn around the board's live cells. It keeps the cells it outlines and the
/// size of one cell.
/// </summary>
public class DashBoundBoard : MonoBehaviour
{
    public float blockScale;
    public Point[] cells = new Point[0];

    public void SetBlockPositions(Point[] positions)
    {
        cells = positions;
    }
}
