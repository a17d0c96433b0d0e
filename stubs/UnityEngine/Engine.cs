// The stand-in engine's own part, what Unity's player does around the scripts: object lifecycle
// (Awake, OnEnable, Start, OnDisable, OnDestroy), pause and quit, the frame loop on simulated time
// (1/60 s a frame), coroutines, Invoke timers, messages by name, destruction at the end of the frame
// and the placeholder rules for missing assets. Not a Unity type: the host (example, tests) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  public static class Engine
  {
    public const float FrameTime = 1f / 60f;
    /// <summary>How many parts a placeholder gets for a serialized array field.</summary>
    const int PlaceholderArrayLength = 10;

    internal static readonly List<GameObject> objects = new List<GameObject>();
    static readonly HashSet<Component> awakened = new HashSet<Component>();
    static readonly HashSet<MonoBehaviour> pendingStart = new HashSet<MonoBehaviour>();
    static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<Timer> timers = new List<Timer>();
    static readonly List<Object> toDestroy = new List<Object>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    static int fillDepth;

    /// <summary>Stand-ins that keep state per run (pools, scenes, tweens) clear it here.</summary>
    public static event Action Resetting;
    /// <summary>Runs once a frame after coroutines and Invoke timers (HOTween).</summary>
    public static event Action LateFrame;

    public static int FrameCount { get; private set; }

    /// <summary>Host: every live object, in the order they were made.</summary>
    public static IEnumerable<GameObject> Objects { get { return objects.ToList(); } }

    /// <summary>Abstract types the code asks a placeholder for, and the plain kind made for them.</summary>
    static readonly Dictionary<Type, Type> ConcreteTypes = new Dictionary<Type, Type>
    {
      { typeof(Collider), typeof(BoxCollider) },
      { typeof(Renderer), typeof(MeshRenderer) },
      { typeof(Component), null },
      { typeof(Behaviour), null },
      { typeof(MonoBehaviour), null },
    };

    /// <summary>
    /// A fresh start of the program: no objects, time 0, the fixed random seed, nothing in memory
    /// (PlayerPrefs are read again from the save folder), stand-ins cleared.
    /// </summary>
    public static void Reset()
    {
      foreach (var go in objects.ToList()) go.destroyed = true;
      objects.Clear(); awakened.Clear(); pendingStart.Clear(); coroutines.Clear(); timers.Clear(); toDestroy.Clear();
      FrameCount = 0;
      Time.Reset();
      Random.Reset();
      Input.Reset();
      PlayerPrefs.Unload();
      Resetting?.Invoke();
    }

    /// <summary>Runs n frames.</summary>
    public static void RunFrames(int n)
    {
      for (int i = 0; i < n; i++) Frame();
    }

    /// <summary>Host: the app goes to the background (true) or comes back (false).</summary>
    public static void ApplicationPause(bool paused)
    {
      foreach (var mb in Live<MonoBehaviour>())
        if (mb.isActiveAndEnabled) CallByName(mb, "OnApplicationPause", paused, false);
    }

    /// <summary>Host: the app quits: OnApplicationQuit to the active objects, then PlayerPrefs are written.</summary>
    public static void Quit()
    {
      foreach (var mb in Live<MonoBehaviour>())
        if (mb.isActiveAndEnabled) Call(mb, "OnApplicationQuit");
      PlayerPrefs.Save();
    }

    static void Frame()
    {
      FrameCount++;
      Time.Advance(FrameTime);
      Input.NextFrame();

      foreach (var mb in pendingStart.ToList())
      {
        if (mb.destroyed || !mb.isActiveAndEnabled) continue;
        pendingStart.Remove(mb);
        Call(mb, "Start");
      }
      foreach (var mb in Live<MonoBehaviour>())
        if (mb.isActiveAndEnabled && !pendingStart.Contains(mb)) Call(mb, "Update");

      foreach (var co in coroutines.ToList())
        if (!co.done && co.lastFrame != FrameCount && co.Due()) co.Step();
      coroutines.RemoveAll(c => c.done);

      foreach (var t in timers.ToList())
      {
        if (Time.time + 1e-5f < t.due) continue;
        timers.Remove(t);
        if (!t.owner.destroyed) CallByName(t.owner, t.method, null, true);
      }

      LateFrame?.Invoke();
      foreach (var mb in Live<MonoBehaviour>())
        if (mb.isActiveAndEnabled) Call(mb, "LateUpdate");

      FlushDestroyed();
    }

    /// <summary>The live components of type T on active objects, walking down from the roots.</summary>
    static List<T> Live<T>() where T : Component
    {
      var list = new List<T>();
      foreach (var go in objects.ToList())
        if (go.transform.parent == null) Collect(go, list);
      return list;
    }

    static void Collect<T>(GameObject go, List<T> list) where T : Component
    {
      if (!go.activeSelf || go.destroyed) return;
      foreach (var c in go.components)
        if (c is T t && !c.destroyed) list.Add(t);
      foreach (Transform child in go.transform) Collect(child.gameObject, list);
    }

    internal static void Register(GameObject go) { objects.Add(go); }

    // ---- lifecycle ----

    internal static void ComponentAdded(Component c)
    {
      if (c.gameObject.activeInHierarchy) Wake(c);
    }

    static void Wake(Component c)
    {
      if (!awakened.Contains(c))
      {
        awakened.Add(c);
        if (c is MonoBehaviour mb) pendingStart.Add(mb);
        Call(c, "Awake");
      }
      if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
    }

    internal static void ActiveChanged(GameObject go, bool wasActive)
    {
      bool now = go.activeInHierarchy;
      if (now == wasActive) return;
      foreach (var g in Subtree(go))
      {
        if (g != go && !g.activeSelf) continue;
        foreach (var c in g.components.ToList())
        {
          if (c.destroyed) continue;
          if (now) Wake(c);
          else
          {
            if (c is Behaviour b && b.enabled && awakened.Contains(c)) Call(c, "OnDisable");
            if (c is MonoBehaviour mb) StopCoroutines(mb, null);
          }
        }
      }
    }

    static IEnumerable<GameObject> Subtree(GameObject go)
    {
      yield return go;
      foreach (Transform child in go.transform)
        if (child.gameObject.activeSelf)
          foreach (var g in Subtree(child.gameObject)) yield return g;
    }

    internal static void EnabledChanged(Behaviour b)
    {
      if (!b.gameObject.activeInHierarchy || !awakened.Contains(b)) return;
      Call(b, b.enabled ? "OnEnable" : "OnDisable");
    }

    internal static void Destroy(Object obj)
    {
      if (obj != null && !toDestroy.Contains(obj)) toDestroy.Add(obj);
    }

    static void FlushDestroyed()
    {
      while (toDestroy.Count > 0)
      {
        var obj = toDestroy[0];
        toDestroy.RemoveAt(0);
        if (obj.destroyed) continue;
        if (obj is GameObject go) DestroyNow(go);
        else if (obj is Component c) DestroyNow(c);
        else obj.destroyed = true;
      }
    }

    static void DestroyNow(GameObject go)
    {
      if (go.activeInHierarchy) go.SetActive(false);
      foreach (Transform child in go.transform) DestroyNow(child.gameObject);
      foreach (var c in go.components.ToList()) DestroyNow(c);
      go.transform.SetParent(null);
      go.destroyed = true;
      objects.Remove(go);
    }

    static void DestroyNow(Component c)
    {
      if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy && awakened.Contains(c)) Call(c, "OnDisable");
      if (awakened.Contains(c)) Call(c, "OnDestroy");
      if (c is MonoBehaviour mb) StopCoroutines(mb, null);
      c.destroyed = true;
      awakened.Remove(c);
      pendingStart.Remove(c as MonoBehaviour);
      c.gameObject.components.Remove(c);
    }

    // ---- messages ----

    static MethodInfo Find(Type type, string name)
    {
      MethodInfo m;
      if (methods.TryGetValue((type, name), out m)) return m;
      for (var t = type; t != null && m == null; t = t.BaseType)
        m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
             .Where(x => x.Name == name && x.GetParameters().Length <= 1)
             .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
      methods[(type, name)] = m;
      return m;
    }

    static void Call(Component c, string message)
    {
      var m = Find(c.GetType(), message);
      if (m != null && m.GetParameters().Length == 0) Invoke(m, c, null);
    }

    static object Invoke(MethodInfo m, object target, object[] args)
    {
      try { return m.Invoke(target, args); }
      catch (TargetInvocationException e)
      {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        throw;
      }
    }

    /// <summary>Calls a method by name (private ones too) with one argument or none.</summary>
    internal static object CallByName(Component target, string name, object value, bool require)
    {
      var m = Find(target.GetType(), name);
      if (m == null)
      {
        if (require) throw new MissingMethodException(target.GetType().Name, name);
        return null;
      }
      var ps = m.GetParameters();
      object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
      return Invoke(m, target, args);
    }

    internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
    {
      bool received = false;
      foreach (var c in go.components.ToList())
      {
        if (c.destroyed || c is Transform || Find(c.GetType(), name) == null) continue;
        received = true;
        CallByName(c, name, value, true);
      }
      if (!received && options == SendMessageOptions.RequireReceiver)
        Debug.LogError("SendMessage " + name + " has no receiver!");
    }

    // ---- coroutines and timers ----

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
    {
      var co = new Coroutine(owner, routine, name);
      co.Step();
      if (!co.done) coroutines.Add(co);
      return co;
    }

    internal static void StopCoroutines(MonoBehaviour owner, string name)
    {
      foreach (var co in coroutines)
        if (co.owner == (object)owner && (name == null || co.name == name)) co.done = true;
    }

    internal static void Invoke(MonoBehaviour owner, string method, float time)
    {
      // As Unity: a method the object lacks is an error in the log, and nothing is scheduled.
      if (Find(owner.GetType(), method) == null)
      {
        Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
        return;
      }
      timers.Add(new Timer { owner = owner, method = method, due = Time.time + time });
    }

    class Timer { public MonoBehaviour owner; public string method; public float due; }

    // ---- placeholders ----

    /// <summary>The type made when a placeholder is asked for type t, or null when none is.</summary>
    internal static Type ConcreteType(Type t)
    {
      Type c;
      if (ConcreteTypes.TryGetValue(t, out c)) return c;
      if (t.IsInterface || t.IsAbstract || !typeof(Component).IsAssignableFrom(t) || t == typeof(Transform)) return null;
      return t;
    }

    /// <summary>
    /// Gives each serialized reference field of a component on a placeholder that is still null a
    /// blank part named after the field (a collider: one on the object itself), as the missing
    /// asset would have wired it.
    /// </summary>
    internal static void FillPlaceholderFields(Component c)
    {
      if (fillDepth > 4) return;
      fillDepth++;
      try
      {
        for (var t = c.GetType(); t != null && t.Assembly == typeof(Engine).Assembly && t != typeof(MonoBehaviour); t = t.BaseType)
          foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          {
            if (f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
            if (f.GetValue(c) != null) continue;
            var ft = f.FieldType;
            if (ft.IsArray)
            {
              var et = ft.GetElementType();
              if (!IsPart(et)) continue;
              var arr = Array.CreateInstance(et, PlaceholderArrayLength);
              for (int i = 0; i < arr.Length; i++) arr.SetValue(MakePart(c, f.Name, et), i);
              f.SetValue(c, arr);
            }
            else if (IsPart(ft)) f.SetValue(c, MakePart(c, f.Name, ft));
          }
      }
      finally { fillDepth--; }
    }

    static bool IsPart(Type t)
    {
      return t == typeof(GameObject) || t == typeof(Sprite) || t == typeof(Material)
        || (typeof(Component).IsAssignableFrom(t) && ConcreteType(t) != null) || t == typeof(Transform);
    }

    static object MakePart(Component owner, string name, Type t)
    {
      if (t == typeof(Sprite)) return new Sprite { name = name };
      if (t == typeof(Material)) return new Material { name = name };
      // A button's collider sits on the button itself, where the engine's input hits it.
      if (typeof(Collider).IsAssignableFrom(t)) return owner.GetComponent(t);
      var go = GameObject.CreatePlaceholder(name, owner.transform);
      if (t == typeof(GameObject)) return go;
      if (t == typeof(Transform)) return go.transform;
      return go.GetComponent(t);
    }
  }
}
