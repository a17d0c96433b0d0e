// Stand-in for UnityEngine.Mathf.
using System;
using System.Linq;

namespace UnityEngine
{
  public struct Mathf
  {
    public static float Abs(float f) { return Math.Abs(f); }
    public static float Max(float a, float b) { return Math.Max(a, b); }
    public static float Min(float a, float b) { return Math.Min(a, b); }
    public static int Max(int a, int b) { return Math.Max(a, b); }
    public static int Max(params int[] values) { return values.Length == 0 ? 0 : values.Max(); }
    public static int Min(int a, int b) { return Math.Min(a, b); }
    public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
    public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
    public static float Sign(float f) { return f >= 0 ? 1 : -1; }
  }
}
