// Stand-ins for Unity's plain components and assets: Collider, BoxCollider, Renderer,
// MeshRenderer, SpriteRenderer, ParticleSystem, Material, Sprite, Texture, Texture2D, RenderTexture.
// They hold what is set on them; nothing is drawn, so pixels read into a Texture2D stay blank.
namespace UnityEngine
{
  public class Collider : Component
  {
    public bool enabled { get; set; } = true;
  }

  public class BoxCollider : Collider
  {
    public Vector3 center { get; set; }
    public Vector3 size { get; set; } = Vector3.one;
  }

  public class Renderer : Component
  {
    Material shared;

    public bool enabled { get; set; } = true;
    /// <summary>A unit quad at the object, scaled with it.</summary>
    public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    public Material material { get { return shared ?? (shared = new Material()); } set { shared = value; } }
  }

  public class MeshRenderer : Renderer { }

  public sealed class SpriteRenderer : Renderer
  {
    public Color color { get; set; } = Color.white;
    public Sprite sprite { get; set; }
  }

  public sealed class ParticleSystem : Component
  {
    public bool isPlaying { get; private set; }
    public int particleCount { get; private set; }

    public void Play() { isPlaying = true; }
    public void Stop() { isPlaying = false; }
    public void Clear() { particleCount = 0; }
    public void Emit(int count) { particleCount += count; }
  }

  public class Material : Object
  {
    public Color color { get; set; } = Color.white;
    public void SetColor(string propertyName, Color value) { color = value; }
  }

  public sealed class Sprite : Object { }

  public class Texture : Object
  {
    public int width { get; protected set; }
    public int height { get; protected set; }
  }

  public sealed class Texture2D : Texture
  {
    public Texture2D(int width, int height) { this.width = width; this.height = height; }

    public void ReadPixels(Rect source, int destX, int destY) { }
    public void Apply() { }
  }

  public sealed class RenderTexture : Texture
  {
    public static RenderTexture active { get; set; }

    public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
  }
}
