// Stand-in for the maker's scene manager, Scene, with the handler interfaces IGameScene,
// IPopupWnd and IHandlerBase. Scenes and popups are assets that aren't here: each is a placeholder
// object named after it, carrying the handler class named after it plus "Handler"
// ("PlayScene" -> PlaySceneHandler), which gets OnEnterScene/OnEnterPopup(param). The scene it
// replaces gets OnLeaveScene and is destroyed; popups stay open across a change of scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public interface IHandlerBase { void DoDataExchange(); }

public interface IGameScene
{
  void OnEnterScene(object param);
  void OnLeaveScene();
}

public interface IPopupWnd
{
  void OnEnterPopup(object param);
  void OnLeavePopup();
}

public class Scene : MonoBehaviour
{
  class Popup { public string name; public GameObject root; public object param; public Action<object> callback; }

  static GameObject current;
  static string currentName;
  static readonly List<Popup> popups = new List<Popup>();
  static readonly Queue<Popup> queued = new Queue<Popup>();
  static bool locked;

  static Scene() { Engine.Resetting += () => { current = null; currentName = null; popups.Clear(); queued.Clear(); locked = false; }; }

  public static bool EnableAndroidEscapeEvent { get; set; }
  public static bool IsLocked { get { return locked; } }
  /// <summary>The name of the scene now shown.</summary>
  public static string CurrentSceneName { get { return currentName; } }

  public static Camera SceneCamera
  {
    get { return current != null ? current.GetComponentInChildren<Camera>() ?? Camera.main : Camera.main; }
  }

  static GameObject Open(string name)
  {
    var type = typeof(Scene).Assembly.GetType(name + "Handler");
    if (type == null) throw new ArgumentException("No handler for scene or popup " + name);
    var root = GameObject.CreatePlaceholder(name);
    root.AddComponent<Scene>();
    var handler = root.AddComponent(type);
    (handler as IHandlerBase)?.DoDataExchange();
    return root;
  }

  static Component Handler(GameObject root) { return root.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name.EndsWith("Handler")); }

  public static void ChangeTo(string sceneName, object param = null)
  {
    if (current != null)
    {
      (Handler(current) as IGameScene)?.OnLeaveScene();
      Destroy(current);
      current.SetActive(false);
    }
    currentName = sceneName;
    current = Open(sceneName);
    Debug.Log("Scene: " + sceneName);
    (Handler(current) as IGameScene)?.OnEnterScene(param);
  }

  public static Scene CurrentScene() { return current != null ? current.GetComponent<Scene>() : null; }

  public static void ShowPopup(string popupName, object param, Action<object> callback)
  {
    var p = new Popup { name = popupName, callback = callback };
    popups.Add(p);
    p.root = Open(popupName);
    Debug.Log("Popup: " + popupName);
    (Handler(p.root) as IPopupWnd)?.OnEnterPopup(param);
  }

  /// <summary>Shows the popup now when none is open, else after the open ones close.</summary>
  public static void QueuePopup(string popupName, object param, Action<object> callback)
  {
    if (popups.Count == 0) ShowPopup(popupName, param, callback);
    else queued.Enqueue(new Popup { name = popupName, param = param, callback = callback });
  }

  public static void ClosePopup(string popupName, object result = null)
  {
    var p = popups.LastOrDefault(x => x.name == popupName);
    if (p == null) return;
    popups.Remove(p);
    (Handler(p.root) as IPopupWnd)?.OnLeavePopup();
    Destroy(p.root);
    p.root.SetActive(false);
    p.callback?.Invoke(result);
    if (popups.Count == 0 && queued.Count > 0)
    {
      var next = queued.Dequeue();
      ShowPopup(next.name, next.param, next.callback);
    }
  }

  public static bool IsPopupOpen() { return popups.Count > 0; }

  public static string CurrentPopup() { return popups.Count > 0 ? popups[popups.Count - 1].name : null; }

  /// <summary>Sends a message to the open scene's or popup's handler of type T.</summary>
  public static void SendMessage<T>(string methodName, object param = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver) where T : MonoBehaviour
  {
    var roots = popups.Select(p => p.root).Reverse().ToList();
    if (current != null) roots.Add(current);
    var target = roots.Where(r => r != null).SelectMany(r => r.GetComponents<T>()).FirstOrDefault();
    if (target != null) target.SendMessage(methodName, param, options);
    else if (options == SendMessageOptions.RequireReceiver) Debug.LogError("Scene.SendMessage: no " + typeof(T).Name + " open for " + methodName);
  }

  /// <summary>Blocks the player's input to the UI while the game animates or waits.</summary>
  public static void Lock() { locked = true; }
  public static void Lock(bool showIndicator, string message) { locked = true; }
  public static void Unlock() { locked = false; }
}
