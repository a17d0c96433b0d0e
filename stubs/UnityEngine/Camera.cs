// Stand-ins for UnityEngine.Camera, Physics, Ray and RaycastHit: an orthographic camera looking
// along +z over a 720x1280 portrait screen (60 pixels a world unit), and raycasts against enabled
// BoxColliders in world space, so a tap at a block's screen point hits that block. Nothing renders
// here: Render() draws nothing into the targetTexture, so a picture read back from it is blank.
using System.Linq;

namespace UnityEngine
{
  public class Camera : Behaviour
  {
    static Camera mainCamera;

    public float orthographicSize { get; set; } = Screen.height / 120f;

    public static Camera main
    {
      get
      {
        if (mainCamera == null) mainCamera = GameObject.CreatePlaceholder("Main Camera").GetComponent<Camera>();
        return mainCamera;
      }
    }

    public float aspect { get { return (float)Screen.width / Screen.height; } set { } }
    public int pixelHeight { get { return Screen.height; } }
    public int pixelWidth { get { return Screen.width; } }
    public RenderTexture targetTexture { get; set; }

    public void Render() { }

    float UnitsPerPixel { get { return orthographicSize * 2 / pixelHeight; } }

    public Ray ScreenPointToRay(Vector3 pos)
    {
      var c = transform.position;
      var origin = new Vector3(c.x + (pos.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (pos.y - pixelHeight / 2f) * UnitsPerPixel, c.z);
      return new Ray(origin, Vector3.forward);
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
      var c = transform.position;
      return new Vector3((position.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (position.y - c.y) / UnitsPerPixel + pixelHeight / 2f, position.z - c.z);
    }
  }

  public struct Ray
  {
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
  }

  public struct RaycastHit
  {
    public Collider collider { get; internal set; }
    public Vector3 point { get; internal set; }
  }

  public class Physics
  {
    /// <summary>
    /// The nearest enabled BoxCollider of an active object whose world box the ray's line crosses
    /// (an orthographic ray comes from infinitely far behind the camera).
    /// </summary>
    public static bool Raycast(Ray ray, out RaycastHit hitInfo)
    {
      hitInfo = default(RaycastHit);
      float best = float.MaxValue;
      foreach (var go in Engine.objects.ToList())
      {
        if (!go.activeInHierarchy) continue;
        foreach (var box in go.GetComponents<BoxCollider>())
        {
          if (!box.enabled) continue;
          var center = box.transform.TransformPoint(box.center);
          var s = Vector3.Scale(box.transform.lossyScale, box.size);
          var half = new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)) / 2;
          float t = center.z - half.z - ray.origin.z;
          var p = ray.origin + ray.direction * t;
          if (System.Math.Abs(p.x - center.x) > half.x || System.Math.Abs(p.y - center.y) > half.y || t >= best) continue;
          best = t;
          hitInfo = new RaycastHit { collider = box, point = p };
        }
      }
      return hitInfo.collider != null;
    }
  }
}
