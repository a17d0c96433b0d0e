// Stand-in for HOTween 1.x's Holoville.HOTween.Core.ABSTweenComponent, the common part of Tweener
// and Sequence: loops, OnStart/OnComplete, Play, Kill, WaitForCompletion, and time. A component is
// rendered from one point of its total time (all loops) to another: by HOTween's frame update when
// it runs on its own, or by its Sequence when it is nested in one (then it never runs on its own).
using System;
using System.Collections;

namespace Holoville.HOTween.Core
{
  public abstract class ABSTweenComponent : IHOTweenComponent
  {
    internal ABSTweenComponentParms settings;
    /// <summary>Length of one loop.</summary>
    internal float duration;
    internal bool isRunning, isSequenced, killed, complete;
    /// <summary>Time played on its own; a double, so that frames of 1/60 s add up to whole seconds.</summary>
    double elapsed;
    bool started, atEnd;

    internal ABSTweenComponent(ABSTweenComponentParms parms)
    {
      settings = parms.Copy();
    }

    internal bool IsInfinite { get { return settings.loops < 0 && duration > 0; } }

    /// <summary>Length over all loops.</summary>
    internal float FullDuration
    {
      get { return IsInfinite ? float.PositiveInfinity : duration * Math.Max(settings.loops, 1); }
    }

    /// <summary>Starts a Sequence (a Tweener plays from its creation). Not for a nested component.</summary>
    public void Play()
    {
      if (!killed && !complete && !isSequenced) HOTween.Run(this);
    }

    /// <summary>Stops it where it is, without firing OnComplete.</summary>
    public void Kill()
    {
      killed = true;
      HOTween.Remove(this);
    }

    /// <summary>For a coroutine to yield on: ends once the component has completed or was killed.</summary>
    public IEnumerator WaitForCompletion()
    {
      while (!complete && !killed) yield return null;
    }

    /// <summary>Running on its own: moves on by dt (infinity: to the end).</summary>
    internal void Advance(float dt)
    {
      double from = elapsed;
      elapsed = Math.Min(elapsed + dt, FullDuration);
      GoTo((float)from, (float)elapsed);
    }

    internal bool Complete()
    {
      if (killed || complete || isSequenced || IsInfinite) return false;
      Advance(float.PositiveInfinity);
      return true;
    }

    /// <summary>Kills the tweens of the target in it; how many.</summary>
    internal abstract int KillTweensOf(object target);

    /// <summary>
    /// Renders from total time `from` to `to` (backwards too, in a Yoyo Sequence): OnStart before
    /// the first render, OnComplete when the end is reached (a nested one again after each pass).
    /// </summary>
    internal void GoTo(float from, float to)
    {
      if (killed) return;
      if (!started)
      {
        started = true;
        if (settings.onStart != null) settings.onStart();
        if (killed) return;
      }
      RenderLoops(from, to);
      if (killed) return;
      if (to < FullDuration) { atEnd = false; return; }
      if (atEnd) return;
      atEnd = true;
      if (!isSequenced) { complete = true; HOTween.Remove(this); }
      if (settings.onComplete != null) settings.onComplete();
      if (settings.onCompleteWParms != null) settings.onCompleteWParms(new TweenEvent(settings.onCompleteParms));
    }

    /// <summary>Splits the span into one sweep per loop, in loop-local time (reversed on Yoyo's back loops).</summary>
    void RenderLoops(float from, float to)
    {
      if (duration <= 0) { Sweep(0, 0); return; }
      int first = LoopAt(from), last = LoopAt(to), step = to >= from ? 1 : -1;
      for (int loop = first; !killed; loop += step)
      {
        float a = loop == first ? from - loop * duration : (step > 0 ? 0 : duration);
        float b = loop == last ? to - loop * duration : (step > 0 ? duration : 0);
        a = Math.Max(0, Math.Min(a, duration));
        b = Math.Max(0, Math.Min(b, duration));
        if (settings.loopType == LoopType.Yoyo && loop % 2 == 1) { a = duration - a; b = duration - b; }
        Sweep(a, b);
        if (loop == last) break;
      }
    }

    int LoopAt(float time)
    {
      int loop = (int)(time / duration);
      return settings.loops > 0 ? Math.Min(loop, settings.loops - 1) : settings.loops == 0 ? 0 : loop;
    }

    /// <summary>Renders one loop from local time a to b.</summary>
    internal abstract void Sweep(float a, float b);
  }
}
