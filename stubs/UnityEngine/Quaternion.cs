// Stand-in for UnityEngine.Quaternion (Euler angles in Unity's Z, X, Y order).
using System;

namespace UnityEngine
{
  public struct Quaternion
  {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    static Quaternion Axis(float deg, float ax, float ay, float az)
    {
      double h = deg * Math.PI / 360.0;
      float s = (float)Math.Sin(h);
      return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(h));
    }

    public static Quaternion Euler(float x, float y, float z)
    {
      return Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);
    }

    public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

    public Vector3 eulerAngles
    {
      get
      {
        double sinX = 2 * (w * x - y * z);
        double ex = Math.Abs(sinX) >= 1 ? Math.PI / 2 * Math.Sign(sinX) : Math.Asin(sinX);
        double ey = Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
        double ez = Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
        return new Vector3(Deg(ex), Deg(ey), Deg(ez));
      }
    }

    static float Deg(double rad) { var d = (float)(rad * 180 / Math.PI); return d < 0 ? d + 360 : d; }

    public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
      var r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
      return new Vector3(r.x, r.y, r.z);
    }

    /// <summary>
    /// This stub returns the Euler angles as text, while Unity's Quaternion.ToString prints the
    /// four components x, y, z and w.
    /// </summary>
    public override string ToString() { return eulerAngles.ToString(); }
  }
}
