// Stand-ins for HOTween 1.x's tween plug-ins: Holoville.HOTween.Plugins.Core.ABSTweenPlugin (the
// base), Plugins.PlugQuaternion (a rotation by Euler angles) and Plugins.PlugVector3Path (a move
// along a path that starts at the current value; Curved is a Catmull-Rom spline through the points,
// at even speed). Plain end values given to TweenParms.Prop get the stand-in's own PlugValue.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
  public abstract class ABSTweenPlugin
  {
    /// <summary>Whether it can drive a property of this type.</summary>
    internal abstract bool Accepts(Type valueType);
    /// <summary>Takes the property's current value at the tween's first render.</summary>
    internal abstract void Startup(object current, bool isFrom);
    /// <summary>The property's value at u (0 = start, 1 = end).</summary>
    internal abstract object Evaluate(float u);

    /// <summary>Each tween gets its own copy: one TweenParms may serve several tweens.</summary>
    internal ABSTweenPlugin Clone() { return (ABSTweenPlugin)MemberwiseClone(); }
  }

  /// <summary>A plain end (or, for From, start) value: Vector3, Color, float or int.</summary>
  sealed class PlugValue : ABSTweenPlugin
  {
    readonly object value;
    object start, end;

    internal PlugValue(object value) { this.value = value; }

    internal override bool Accepts(Type t)
    {
      if (t == typeof(float) || t == typeof(int)) return value is IConvertible;
      return (t == typeof(Vector3) || t == typeof(Color)) && t.IsInstanceOfType(value);
    }

    internal override void Startup(object current, bool isFrom)
    {
      object given = current is float ? Convert.ToSingle(value) : current is int ? Convert.ToInt32(value) : value;
      start = isFrom ? given : current;
      end = isFrom ? current : given;
    }

    internal override object Evaluate(float u)
    {
      if (start is Vector3) return Vector3.Lerp((Vector3)start, (Vector3)end, u);
      if (start is Color) return (Color)start + ((Color)end - (Color)start) * u;
      if (start is float) return (float)start + ((float)end - (float)start) * u;
      return (int)Math.Round((int)start + ((int)end - (int)start) * u);
    }

    public override string ToString() { return "value " + value; }
  }
}

namespace Holoville.HOTween.Plugins
{
  using Holoville.HOTween.Plugins.Core;

  /// <summary>
  /// Rotates a Quaternion property through Euler angles: to p_endVal, or by it when relative. The
  /// shortest way round unless Beyond360() (a relative turn of 360 is then a full turn).
  /// </summary>
  public class PlugQuaternion : ABSTweenPlugin
  {
    readonly Vector3 endVal;
    readonly bool isRelative;
    bool beyond360;
    Vector3 startEuler, change;

    public PlugQuaternion(Vector3 p_endVal, EaseType p_easeType, bool p_isRelative)
    {
      endVal = p_endVal;
      isRelative = p_isRelative;
    }

    public PlugQuaternion Beyond360()
    {
      beyond360 = true;
      return this;
    }

    internal override bool Accepts(Type t) { return t == typeof(Quaternion); }

    internal override void Startup(object current, bool isFrom)
    {
      startEuler = ((Quaternion)current).eulerAngles;
      change = isRelative ? endVal : endVal - startEuler;
      if (!beyond360) change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
    }

    static float Shortest(float degrees)
    {
      degrees %= 360;
      return degrees > 180 ? degrees - 360 : degrees < -180 ? degrees + 360 : degrees;
    }

    internal override object Evaluate(float u) { return Quaternion.Euler(startEuler + change * u); }
  }

  /// <summary>Moves a Vector3 property from its current value through the points of p_path.</summary>
  public class PlugVector3Path : ABSTweenPlugin
  {
    readonly Vector3[] path;
    readonly PathType pathType;
    Vector3[] points;
    float[] distances;

    public PlugVector3Path(Vector3[] p_path, PathType p_type)
    {
      path = p_path;
      pathType = p_type;
    }

    internal override bool Accepts(Type t) { return t == typeof(Vector3); }

    internal override void Startup(object current, bool isFrom)
    {
      var list = new List<Vector3> { (Vector3)current };
      foreach (var p in path)
        if (p != list[list.Count - 1]) list.Add(p);
      points = list.ToArray();
      distances = new float[points.Length];
      for (int i = 1; i < points.Length; i++)
        distances[i] = distances[i - 1] + Vector3.Distance(points[i - 1], points[i]);
    }

    internal override object Evaluate(float u)
    {
      int last = points.Length - 1;
      float total = distances[last];
      if (last == 0 || total <= 0) return points[last];
      float d = Math.Max(0, Math.Min(u, 1)) * total;
      int i = 0;
      while (i < last - 1 && distances[i + 1] < d) i++;
      float t = (d - distances[i]) / (distances[i + 1] - distances[i]);
      if (pathType == PathType.Linear) return Vector3.Lerp(points[i], points[i + 1], t);
      Vector3 p0 = points[Math.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Math.Min(i + 2, last)];
      return 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (t * t) + (3 * p1 - p0 - 3 * p2 + p3) * (t * t * t));
    }
  }
}
