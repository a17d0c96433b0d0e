// Stand-ins for HOTween 1.x's fluent settings: Holoville.HOTween.TweenParms (for HOTween.To),
// SequenceParms (for new Sequence) and their base Core.ABSTweenComponentParms. A tween or sequence
// copies the settings when it is made, so one TweenParms may serve several tweens. Ease is
// accepted and not applied (the stand-in eases linearly).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Holoville.HOTween.Core;

namespace Holoville.HOTween.Core
{
  public abstract class ABSTweenComponentParms
  {
    internal string id;
    internal int intId = -1;
    /// <summary>How many times it plays; -1: forever.</summary>
    internal int loops = 1;
    internal LoopType loopType;
    internal TweenDelegate.TweenCallback onStart, onComplete;
    internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
    internal object[] onCompleteParms;

    internal ABSTweenComponentParms Copy() { return (ABSTweenComponentParms)MemberwiseClone(); }
  }
}

namespace Holoville.HOTween
{
  public class TweenParms : ABSTweenComponentParms
  {
    /// <summary>Property name and end value or plug-in, in the order given.</summary>
    internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();

    /// <summary>Tweens the target's property (or field) p_propName to a value, or with a plug-in.</summary>
    public TweenParms Prop(string p_propName, object p_endValOrPlugin)
    {
      props.Add(new KeyValuePair<string, object>(p_propName, p_endValOrPlugin));
      return this;
    }

    public TweenParms Ease(EaseType p_easeType) { return this; }
    public TweenParms Ease(EaseType p_easeType, float p_overshoot) { return this; }
    public TweenParms Ease(EaseType p_easeType, float p_amplitude, float p_period) { return this; }

    public TweenParms Id(string p_id) { id = p_id; return this; }
    public TweenParms IntId(int p_intId) { intId = p_intId; return this; }

    public TweenParms Loops(int p_loops) { return Loops(p_loops, LoopType.Restart); }
    public TweenParms Loops(int p_loops, LoopType p_loopType) { loops = p_loops; loopType = p_loopType; return this; }

    public TweenParms OnStart(TweenDelegate.TweenCallback p_function) { onStart = p_function; return this; }
    public TweenParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }
  }

  public class SequenceParms : ABSTweenComponentParms
  {
    public SequenceParms Id(string p_id) { id = p_id; return this; }

    public SequenceParms Loops(int p_loops) { return Loops(p_loops, LoopType.Restart); }
    public SequenceParms Loops(int p_loops, LoopType p_loopType) { loops = p_loops; loopType = p_loopType; return this; }

    // `delegate { ... }` (no parameter list) fits both overloads; the priority makes it this one.
    [OverloadResolutionPriority(1)]
    public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }

    /// <summary>p_function gets a TweenEvent whose parms are p_funcParms.</summary>
    public SequenceParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
    {
      onCompleteWParms = p_function;
      onCompleteParms = p_funcParms;
      return this;
    }
  }
}
