// Stand-in for HOTween 1.x's entry point Holoville.HOTween.HOTween, with its small types: EaseType,
// LoopType, PathType, TweenEvent, IHOTweenComponent and Core.TweenDelegate. Tweens run on the
// engine stand-in's simulated frames: each frame (Engine.LateFrame) every running Tweener and
// Sequence advances by Time.deltaTime; a fresh world (Engine.Resetting) drops them all.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
  public static class HOTween
  {
    static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();

    static HOTween()
    {
      Engine.LateFrame += Update;
      Engine.Resetting += Clear;
    }

    /// <summary>A tween of the target's properties to the values in p_parms; it plays at once.</summary>
    public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
    {
      return Start(new Tweener(p_target, p_duration, p_parms, false));
    }

    public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
    {
      return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
    }

    /// <summary>A tween from the given value back to the property's current one; the value is set at once.</summary>
    public static Tweener From(object p_target, float p_duration, string p_propName, object p_fromVal)
    {
      return Start(new Tweener(p_target, p_duration, new TweenParms().Prop(p_propName, p_fromVal), true));
    }

    /// <summary>
    /// Kills the given Tweener or Sequence, or else every tween of the given target, also those
    /// nested in running Sequences (the Sequence runs on without them). Returns how many.
    /// </summary>
    public static int Kill(object p_target)
    {
      if (p_target == null) return 0;
      var component = p_target as ABSTweenComponent;
      if (component != null)
      {
        if (component.killed) return 0;
        component.Kill();
        return 1;
      }
      int count = 0;
      foreach (var c in running.ToArray()) count += c.KillTweensOf(p_target);
      return count;
    }

    /// <summary>
    /// Completes the given Tweener or Sequence, or else the running Tweeners of the given target:
    /// jumps to the end and fires OnComplete. Infinite loops are not completed. Returns how many.
    /// </summary>
    public static int Complete(object p_target)
    {
      var component = p_target as ABSTweenComponent;
      if (component != null) return component.Complete() ? 1 : 0;
      return CompleteWhere(c => c is Tweener && ReferenceEquals(((Tweener)c).target, p_target));
    }

    public static int Complete(string p_id) { return CompleteWhere(c => c.settings.id == p_id); }

    public static int Complete(int p_intId) { return CompleteWhere(c => c.settings.intId == p_intId); }

    static int CompleteWhere(Func<ABSTweenComponent, bool> match)
    {
      int count = 0;
      foreach (var c in running.ToArray())
        if (match(c) && c.Complete()) count++;
      return count;
    }

    static Tweener Start(Tweener tweener)
    {
      Run(tweener);
      return tweener;
    }

    internal static void Run(ABSTweenComponent c)
    {
      if (c.isRunning) return;
      c.isRunning = true;
      running.Add(c);
    }

    internal static void Remove(ABSTweenComponent c)
    {
      if (!c.isRunning) return;
      c.isRunning = false;
      running.Remove(c);
    }

    static void Update()
    {
      foreach (var c in running.ToArray())
        if (c.isRunning) c.Advance(Time.deltaTime);
    }

    static void Clear()
    {
      foreach (var c in running) { c.isRunning = false; c.killed = true; }
      running.Clear();
    }
  }

  /// <summary>What Sequence.Insert and Append take: a Tweener or a Sequence.</summary>
  public interface IHOTweenComponent { }

  /// <summary>The easing names the game uses, with HOTween's values. The stand-in eases linearly.</summary>
  public enum EaseType
  {
    Linear = 0,
    EaseOutSine = 2,
    EaseInQuad = 4,
    EaseOutQuad = 5,
    EaseInOutQuad = 6,
    EaseOutCubic = 8,
    EaseInQuart = 10,
    EaseOutElastic = 23,
    EaseOutBack = 26,
    EaseInOutBack = 27,
    EaseOutBounce = 29,
  }

  /// <summary>Restart: each loop plays from the start; Yoyo: every other loop plays backwards.</summary>
  public enum LoopType { Restart = 0, Yoyo = 1 }

  public enum PathType { Linear = 0, Curved = 1 }

  /// <summary>What a TweenCallbackWParms callback gets: the parameters given with it.</summary>
  public class TweenEvent
  {
    internal TweenEvent(object[] parms) { this.parms = parms; }

    public object[] parms { get; private set; }
  }
}

namespace Holoville.HOTween.Core
{
  public static class TweenDelegate
  {
    public delegate void TweenCallback();
    public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
  }
}
