// Stand-in for UnityEngine.GameObject. A placeholder object (a scene, a pool item, or a part made for
// one) stands for an asset that isn't here: GetComponent<T>() and transform.Find(path) make the
// missing part on it, so the code finds what the asset would hold.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public sealed class GameObject : Object
  {
    internal readonly List<Component> components = new List<Component>();
    internal bool isPlaceholder;
    bool active = true;

    public GameObject() : this("New Game Object") { }

    public GameObject(string name)
    {
      this.name = name;
      transform = new Transform();
      Attach(transform);
      Engine.Register(this);
    }

    /// <summary>Host and stand-ins: a blank object standing for a missing asset.</summary>
    public static GameObject CreatePlaceholder(string name, Transform parent = null)
    {
      var go = new GameObject(name) { isPlaceholder = true };
      if (parent != null) go.transform.SetParent(parent);
      return go;
    }

    public Transform transform { get; private set; }
    public GameObject gameObject { get { return this; } }
    public bool activeSelf { get { return active; } }
    public bool activeInHierarchy
    {
      get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value)
    {
      if (active == value) return;
      bool wasActive = activeInHierarchy;
      active = value;
      Engine.ActiveChanged(this, wasActive);
    }

    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    public Component AddComponent(Type type)
    {
      var c = (Component)Activator.CreateInstance(type);
      Attach(c);
      if (isPlaceholder) Engine.FillPlaceholderFields(c);
      Engine.ComponentAdded(c);
      return c;
    }

    void Attach(Component c)
    {
      c.gameObject = this;
      c.name = name;
      components.Add(c);
    }

    public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

    public Component GetComponent(Type type)
    {
      var c = components.FirstOrDefault(x => !x.destroyed && type.IsInstanceOfType(x));
      if (c == null && isPlaceholder && !destroyed)
      {
        var concrete = Engine.ConcreteType(type);
        if (concrete != null) c = AddComponent(concrete);
      }
      return c;
    }

    public T[] GetComponents<T>() { return components.Where(x => !x.destroyed).OfType<T>().ToArray(); }

    /// <summary>
    /// This stub also searches this object and its children when they are inactive, unlike Unity,
    /// whose GetComponentInChildren without includeInactive skips inactive objects.
    /// </summary>
    public T GetComponentInChildren<T>()
    {
      var own = GetComponents<T>();
      if (own.Length > 0) return own[0];
      foreach (Transform child in transform)
      {
        var c = child.gameObject.GetComponentInChildren<T>();
        if (c != null) return c;
      }
      return default(T);
    }

    public static GameObject Find(string name)
    {
      return Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
      Engine.SendMessage(this, methodName, value, options);
    }

    public override string name
    {
      get { return base.name; }
      set { base.name = value; foreach (var c in components) c.name = value; }
    }
  }

  public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
