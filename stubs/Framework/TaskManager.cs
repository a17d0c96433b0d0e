// Stand-ins for the maker's TaskManager (coroutines on an object that outlives scenes and pooled
// callers) and SingletonMonoBehaviour<T> (one instance a type, reached through Instance).
using System;
using System.Collections;
using UnityEngine;

public static class TaskManager
{
  class Runner : MonoBehaviour { }
  static Runner runner;

  static Runner Host
  {
    get
    {
      if (runner == null) runner = new GameObject("TaskManager").AddComponent<Runner>();
      return runner;
    }
  }

  public static Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(routine); }

  public static void DoSecondsAfter(Action action, float seconds) { Host.StartCoroutine(After(action, seconds)); }

  static IEnumerator After(Action action, float seconds)
  {
    yield return new WaitForSeconds(seconds);
    action();
  }
}

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
  static T instance;

  public static T Instance
  {
    get
    {
      if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
      return instance;
    }
  }
}
