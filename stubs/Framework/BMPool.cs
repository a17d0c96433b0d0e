// Stand-in for the maker's object pool, BMPool, and its BMRecycler base. Prefabs are assets that
// aren't here: an item is a placeholder object named after it, carrying the game's class of that
// name (the item name, or the name plus "Control" or "Manager": "RNBlock" -> RNBlockControl).
// GetItem hands out a free item (or makes one) and calls Reset() on its BMRecyclers; Abandon takes
// it back (Release()) and parks it inactive under the pool.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BMRecycler : MonoBehaviour
{
  /// <summary>Called each time the pool hands the item out.</summary>
  public virtual void Reset() { }
  /// <summary>Called when the item goes back to the pool.</summary>
  public virtual void Release() { }
}

public static class BMPool
{
  static readonly Dictionary<string, List<GameObject>> free = new Dictionary<string, List<GameObject>>();
  static readonly Dictionary<string, List<GameObject>> used = new Dictionary<string, List<GameObject>>();
  static GameObject root;

  static BMPool() { Engine.Resetting += () => { free.Clear(); used.Clear(); root = null; }; }

  static List<GameObject> List(Dictionary<string, List<GameObject>> d, string name)
  {
    List<GameObject> l;
    if (!d.TryGetValue(name, out l)) d[name] = l = new List<GameObject>();
    l.RemoveAll(g => g == null);
    return l;
  }

  static Transform Root
  {
    get
    {
      if (root == null) { root = new GameObject("BMPool"); root.SetActive(false); }
      return root.transform;
    }
  }

  static GameObject Create(string name)
  {
    var go = GameObject.CreatePlaceholder(name, Root);
    var type = new[] { name, name + "Control", name + "Manager" }
      .Select(n => typeof(BMPool).Assembly.GetType(n))
      .FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t));
    if (type != null) go.AddComponent(type);
    return go;
  }

  /// <summary>Makes items until the pool holds count of them.</summary>
  public static void WarmUpItem(string name, int count)
  {
    var f = List(free, name);
    while (f.Count + List(used, name).Count < count) f.Add(Create(name));
  }

  public static GameObject GetItem(string name, Transform parent = null)
  {
    var f = List(free, name);
    GameObject go;
    if (f.Count > 0) { go = f[f.Count - 1]; f.RemoveAt(f.Count - 1); }
    else go = Create(name);
    List(used, name).Add(go);
    go.transform.SetParent(parent);
    go.transform.localPosition = Vector3.zero;
    go.SetActive(true);
    foreach (var r in go.GetComponents<BMRecycler>()) r.Reset();
    return go;
  }

  public static void Abandon(GameObject go)
  {
    if (go == null) return;
    var name = used.Keys.FirstOrDefault(k => used[k].Contains(go));
    if (name == null) return;
    used[name].Remove(go);
    foreach (var r in go.GetComponents<BMRecycler>()) r.Release();
    go.SetActive(false);
    go.transform.SetParent(Root);
    List(free, name).Add(go);
  }

  /// <summary>The items out of the pool that carry component T.</summary>
  public static List<GameObject> GetUsingItems<T>() where T : Component
  {
    return used.Values.SelectMany(l => l).Where(g => g != null && g.GetComponents<T>().Length > 0).ToList();
  }

  /// <summary>How many items of that name the pool holds, out and in.</summary>
  public static int Count(string name) { return List(free, name).Count + List(used, name).Count; }
}
