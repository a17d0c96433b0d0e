// Stand-in for HOTween 1.x's Holoville.HOTween.Sequence: a timeline of Tweeners, Sequences and
// callbacks. It starts on Play(). A component inserted in it leaves HOTween's own list and runs only
// as part of it. Each frame the items whose time span the sequence passes are rendered, in order of
// start time (so where two drive one property, the later-starting one wins; backwards on a Yoyo
// loop, the earlier); a callback fires when the sequence passes its time going forwards.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
  public class Sequence : ABSTweenComponent
  {
    readonly List<Item> items = new List<Item>();

    public Sequence() : this(new SequenceParms()) { }

    public Sequence(SequenceParms p_parms) : base(p_parms) { }

    /// <summary>Adds at the end; returns the sequence's new length.</summary>
    public float Append(IHOTweenComponent p_twMember) { return Insert(duration, p_twMember); }

    public float Insert(float p_time, IHOTweenComponent p_twMember)
    {
      var member = (ABSTweenComponent)p_twMember;
      HOTween.Remove(member);
      member.isSequenced = true;
      var item = new Item { time = p_time, tween = member, length = member.IsInfinite ? member.duration : member.FullDuration };
      Add(item);
      return duration;
    }

    public float AppendInterval(float p_duration)
    {
      duration += p_duration;
      return duration;
    }

    public float AppendCallback(TweenDelegate.TweenCallbackWParms p_callback, params object[] p_callbackParms)
    {
      Add(new Item { time = duration, callbackWParms = p_callback, parms = p_callbackParms });
      return duration;
    }

    public void InsertCallback(float p_time, TweenDelegate.TweenCallback p_callback)
    {
      Add(new Item { time = p_time, callback = p_callback });
    }

    void Add(Item item)
    {
      int at = items.Count;
      while (at > 0 && items[at - 1].time > item.time) at--;
      items.Insert(at, item);
      duration = Math.Max(duration, item.time + item.length);
    }

    internal override int KillTweensOf(object target)
    {
      int count = 0;
      foreach (var item in items)
        if (item.tween != null) count += item.tween.KillTweensOf(target);
      return count;
    }

    internal override void Sweep(float a, float b)
    {
      bool forward = b >= a;
      float low = Math.Min(a, b), high = Math.Max(a, b);
      for (int k = 0; k < items.Count && !killed; k++)
      {
        var item = items[forward ? k : items.Count - 1 - k];
        if (item.tween != null)
        {
          if (item.time <= high && item.time + item.length >= low)
            item.tween.GoTo(Clamp(a - item.time, item.length), Clamp(b - item.time, item.length));
        }
        else if (forward && (a < item.time && item.time <= b || item.time == 0 && a == 0 && (b > 0 || duration == 0)))
        {
          if (item.callback != null) item.callback();
          else item.callbackWParms(new TweenEvent(item.parms));
        }
      }
    }

    static float Clamp(float time, float length) { return Math.Max(0, Math.Min(time, length)); }

    sealed class Item
    {
      internal float time, length;
      internal ABSTweenComponent tween;
      internal TweenDelegate.TweenCallback callback;
      internal TweenDelegate.TweenCallbackWParms callbackWParms;
      internal object[] parms;
    }
  }
}
