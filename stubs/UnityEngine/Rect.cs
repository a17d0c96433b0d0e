// Stand-ins for UnityEngine.Rect and Bounds.
namespace UnityEngine
{
  public struct Rect
  {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

    /// <summary>
    /// Read-only here; settable in Unity.
    /// </summary>
    public float xMin { get { return x; } }
    public float yMin { get { return y; } }
  }

  public struct Bounds
  {
    public Vector3 center { get; set; }
    public Vector3 size { get; set; }

    public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
  }
}
