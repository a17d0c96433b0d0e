// Stand-ins for UnityEngine.Coroutine, YieldInstruction and WaitForSeconds. A coroutine runs at
// once up to its first yield; then each frame after Update: `yield return null` waits a frame,
// WaitForSeconds waits simulated time, a Coroutine or IEnumerator is waited for to the end.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  public class YieldInstruction { }

  public sealed class WaitForSeconds : YieldInstruction
  {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public sealed class Coroutine : YieldInstruction
  {
    internal readonly MonoBehaviour owner;
    internal readonly string name;
    internal bool done;
    internal int lastFrame = -1;
    readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    float resumeAt;
    Coroutine waitFor;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
    {
      this.owner = owner;
      this.name = name;
      stack.Push(routine);
    }

    internal bool Due()
    {
      if (waitFor != null) return waitFor.done;
      return Time.time + 1e-5f >= resumeAt;
    }

    internal void Step()
    {
      lastFrame = Engine.FrameCount;
      waitFor = null;
      resumeAt = 0;
      while (!done && stack.Count > 0)
      {
        if (owner.destroyed) { done = true; return; }
        var top = stack.Peek();
        if (!top.MoveNext()) { stack.Pop(); continue; }
        var y = top.Current;
        if (y is IEnumerator nested) { stack.Push(nested); continue; }
        if (y is Coroutine other) { if (other.done) continue; waitFor = other; return; }
        if (y is WaitForSeconds w) { resumeAt = Time.time + w.seconds; return; }
        resumeAt = Time.time + Engine.FrameTime / 2;
        return;
      }
      done = true;
    }
  }
}
