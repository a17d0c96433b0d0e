// Stand-ins for UnityEngine.Component, Behaviour and MonoBehaviour. The engine's part (messages,
// coroutines, timers) is in Engine.cs.
using System;
using System.Collections;

namespace UnityEngine
{
  public class Component : Object
  {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }

    public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
    public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
    public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
      Engine.SendMessage(gameObject, methodName, value, options);
    }
  }

  public class Behaviour : Component
  {
    bool isEnabled = true;

    public bool enabled
    {
      get { return isEnabled; }
      set
      {
        if (isEnabled == value) return;
        isEnabled = value;
        Engine.EnabledChanged(this);
      }
    }

    public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
  }

  public class MonoBehaviour : Behaviour
  {
    public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

    public Coroutine StartCoroutine(string methodName, object value = null)
    {
      var routine = (IEnumerator)Engine.CallByName(this, methodName, value, true);
      return Engine.StartCoroutine(this, routine, methodName);
    }

    public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }


    public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute { }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute
  {
    /// <summary>
    /// The required type is ignored in this stub, so AddComponent adds nothing extra, unlike Unity,
    /// which also adds the required component when this attribute is on the class.
    /// </summary>
    public RequireComponent(Type requiredComponent) { }
  }
}
