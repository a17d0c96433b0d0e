// Stand-in for UnityEngine.Transform: the hierarchy, Find(path), and local and world position,
// rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Transform : Component, IEnumerable
  {
    readonly List<Transform> children = new List<Transform>();
    Transform parentTransform;

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    public Transform parent
    {
      get { return parentTransform; }
      set { SetParent(value); }
    }

    /// <summary>
    /// This stub only relinks the hierarchy and keeps the local position, rotation and scale, so
    /// the world values move. Unity's SetParent and parent setter keep the world values by default.
    /// </summary>
    public void SetParent(Transform newParent)
    {
      if (parentTransform == newParent) return;
      bool wasActive = gameObject.activeInHierarchy;
      if (parentTransform != null) parentTransform.children.Remove(this);
      parentTransform = newParent;
      if (newParent != null) newParent.children.Add(this);
      Engine.ActiveChanged(gameObject, wasActive);
    }

    public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

    /// <summary>
    /// Finds a descendant by a path of child names ("a/b"). On a placeholder the missing part is made.
    /// </summary>
    public Transform Find(string path)
    {
      var t = this;
      foreach (var part in path.Split('/'))
      {
        Transform next = null;
        foreach (var c in t.children)
          if (c.name == part && !c.destroyed) { next = c; break; }
        if (next == null)
        {
          if (!t.gameObject.isPlaceholder) return null;
          next = GameObject.CreatePlaceholder(part, t).transform;
        }
        t = next;
      }
      return t;
    }

    /// <summary>
    /// Read-only in this stub, while Unity's rotation can also be set.
    /// </summary>
    public Quaternion rotation
    {
      get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
    }

    public Vector3 lossyScale
    {
      get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
    }

    public Vector3 position
    {
      get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
      set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
    }

    public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
      var s = lossyScale;
      var q = Quaternion.Inverse(rotation) * (p - position);
      return new Vector3(s.x == 0 ? 0 : q.x / s.x, s.y == 0 ? 0 : q.y / s.y, s.z == 0 ? 0 : q.z / s.z);
    }

    public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z); }
  }
}
