// Stand-in for UnityEngine.Object: the base of every engine object. A destroyed object compares
// equal to null, as in Unity.
namespace UnityEngine
{
  public class Object
  {
    static int nextId = 1;
    readonly int instanceId = nextId++;
    string objectName;

    internal bool destroyed;

    public virtual string name { get { return objectName; } set { objectName = value; } }

    public int GetInstanceID() { return instanceId; }

    public static void Destroy(Object obj) { Engine.Destroy(obj); }

    /// <summary>The first live component of type T on an active object.</summary>
    public static T FindObjectOfType<T>() where T : Component
    {
      foreach (var go in Engine.objects)
        if (go.activeInHierarchy)
          foreach (var c in go.GetComponents<T>()) return c;
      return null;
    }

    public static implicit operator bool(Object exists) { return !IsNull(exists); }

    public static bool operator ==(Object x, Object y)
    {
      if (IsNull(x)) return IsNull(y);
      if (IsNull(y)) return false;
      return ReferenceEquals(x, y);
    }

    public static bool operator !=(Object x, Object y) { return !(x == y); }

    public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

    public override int GetHashCode() { return instanceId; }

    public override string ToString() { return name + " (" + GetType().Name + ")"; }

    static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
  }
}
