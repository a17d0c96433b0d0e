// Stand-in for HOTween 1.x's Holoville.HOTween.Tweener: tweens named properties of one target. Each
// property (a public instance property or field, found by name) gets a plug-in: a plain end value
// (Vector3, Color, float, int) or a PlugQuaternion / PlugVector3Path. Start values are taken at the
// first render (a From tween takes them, and sets the from value, at once). Easing is linear. A
// tween whose target is a destroyed UnityEngine.Object stops silently.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
  public class Tweener : ABSTweenComponent
  {
    internal readonly object target;
    readonly bool isFrom;
    readonly List<Member> members = new List<Member>();
    bool startedUp;

    internal Tweener(object target, float duration, TweenParms parms, bool isFrom) : base(parms)
    {
      if (target == null) throw new ArgumentNullException("target", "HOTween: the tween target is null");
      this.target = target;
      this.duration = duration;
      this.isFrom = isFrom;
      foreach (var prop in parms.props)
      {
        var plugin = prop.Value as ABSTweenPlugin;
        plugin = plugin != null ? plugin.Clone() : new PlugValue(prop.Value);
        members.Add(new Member(target.GetType(), prop.Key, plugin));
      }
      if (isFrom) Sweep(0, 0);
    }

    internal override int KillTweensOf(object t)
    {
      if (killed || !ReferenceEquals(target, t)) return 0;
      Kill();
      return 1;
    }

    internal override void Sweep(float a, float b)
    {
      var unityObject = target as UnityEngine.Object;
      if (!ReferenceEquals(unityObject, null) && unityObject == null) { Kill(); return; }
      if (!startedUp)
      {
        startedUp = true;
        foreach (var m in members) m.plugin.Startup(m.Get(target), isFrom);
      }
      float u = duration > 0 ? b / duration : 1;
      foreach (var m in members) m.Set(target, m.plugin.Evaluate(u));
    }

    /// <summary>A tweened property or field of the target, and its plug-in.</summary>
    sealed class Member
    {
      readonly PropertyInfo property;
      readonly FieldInfo field;
      internal readonly ABSTweenPlugin plugin;

      internal Member(Type type, string name, ABSTweenPlugin plugin)
      {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        for (var t = type; t != null && property == null && field == null; t = t.BaseType)
        {
          property = t.GetProperty(name, flags);
          if (property != null && (!property.CanRead || !property.CanWrite)) property = null;
          field = property == null ? t.GetField(name, flags) : null;
        }
        if (property == null && field == null)
          throw new MissingMemberException("HOTween: " + type.Name + " has no read/write property or field '" + name + "'");
        var valueType = property != null ? property.PropertyType : field.FieldType;
        if (!plugin.Accepts(valueType))
          throw new ArgumentException("HOTween: can't tween " + type.Name + "." + name + " (" + valueType.Name + ") with " + plugin);
        this.plugin = plugin;
      }

      internal object Get(object target) { return property != null ? property.GetValue(target) : field.GetValue(target); }

      internal void Set(object target, object value)
      {
        if (property != null) property.SetValue(target, value);
        else field.SetValue(target, value);
      }
    }
  }
}
