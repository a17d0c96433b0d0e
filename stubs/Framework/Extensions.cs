// Stand-in for the maker's extension methods that the game calls on GameObjects and Transforms:
// small HOTween helpers whose results go into Sequences (Rotate, Round, Blink2) and
// SetLocalPositionY.
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;

public static class Extensions
{
  /// <summary>
  /// Turns the object about Z by `angle` degrees from where it stands, over `duration`. The
  /// callers chain these into shakes that add up to nothing (-10, +20, -20, +10).
  /// </summary>
  public static Tweener Rotate(this GameObject go, float angle, float duration)
  {
    var turn = new PlugQuaternion(new Vector3(0, 0, angle), EaseType.Linear, true);
    return HOTween.To(go.transform, duration, new TweenParms().Prop("localRotation", turn));
  }

  /// <summary>A full turn about Z in `duration`, `loops` times (-1: for ever); clockwise when asked.</summary>
  public static Tweener Round(this GameObject go, int loops, float duration, bool clockwise = false)
  {
    var turn = new PlugQuaternion(new Vector3(0, 0, clockwise ? -360 : 360), EaseType.Linear, true).Beyond360();
    return HOTween.To(go.transform, duration, new TweenParms().Prop("localRotation", turn).Loops(loops));
  }

  /// <summary>
  /// Blinks the object `count` times: hidden (scale zero) for 0.15 s, then shown at its present
  /// scale for 0.15 s. The sequence is to be inserted in another or played.
  /// </summary>
  public static Sequence Blink2(this GameObject go, int count)
  {
    const float half = 0.15f;
    var t = go.transform;
    var shown = t.localScale;
    var seq = new Sequence();
    for (int i = 0; i < count; i++)
    {
      seq.InsertCallback(2 * i * half, () => t.localScale = Vector3.zero);
      seq.InsertCallback((2 * i + 1) * half, () => t.localScale = shown);
    }
    seq.AppendInterval(half);
    return seq;
  }

  public static void SetLocalPositionY(this Transform t, float y)
  {
    var p = t.localPosition;
    p.y = y;
    t.localPosition = p;
  }
}
