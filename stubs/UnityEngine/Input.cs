// Stand-in for UnityEngine.Input. The host is the player's device, a touch screen: Press(pos) is a
// tap at a screen point (the button goes down for one frame and comes up the next), Hold sets a key
// or the mouse button held. It has no other mouse button and no scroll wheel.
using System.Collections.Generic;

namespace UnityEngine
{
  public enum KeyCode { LeftControl = 306, Mouse0 = 323 }

  public class Input
  {
    static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
    static bool pressQueued, upQueued, down, up;

    public static Vector3 mousePosition { get; private set; }

    public static bool GetMouseButtonDown(int button) { return down && button == 0; }
    public static bool GetMouseButtonUp(int button) { return up && button == 0; }
    public static bool GetKey(KeyCode key) { return held.Contains(key); }
    public static float GetAxis(string axisName) { return 0; }

    /// <summary>Host: a tap at a screen point, seen in the next frame.</summary>
    public static void Press(Vector3 screenPoint)
    {
      mousePosition = screenPoint;
      pressQueued = true;
    }

    /// <summary>Host: holds a key (or Mouse0) down, or lets it go.</summary>
    public static void Hold(KeyCode key, bool isDown) { if (isDown) held.Add(key); else held.Remove(key); }

    internal static void NextFrame()
    {
      up = upQueued;
      upQueued = down = pressQueued;
      pressQueued = false;
    }

    internal static void Reset()
    {
      held.Clear();
      pressQueued = upQueued = down = up = false;
      mousePosition = Vector3.zero;
    }
  }
}
