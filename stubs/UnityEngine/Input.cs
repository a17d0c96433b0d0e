// Stand-in for UnityEngine.Input. The host is the player's device: Press(pos) is a press at a screen
// point (the button, left or right, goes down for one frame and comes up the next), Hold sets a key
// or the left button held, SetAxis turns the scroll wheel ("Mouse ScrollWheel") until set again.
using System.Collections.Generic;

namespace UnityEngine
{
  public enum KeyCode { LeftControl = 306, Mouse0 = 323 }

  public class Input
  {
    static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
    static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    static bool pressQueued, upQueued, down, up;
    static int queuedButton, button;

    public static Vector3 mousePosition { get; private set; }

    public static bool GetMouseButtonDown(int b) { return down && button == b; }
    public static bool GetMouseButtonUp(int b) { return up && button == b; }
    public static bool GetKey(KeyCode key) { return held.Contains(key); }
    public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0; }

    /// <summary>Host: a press of a mouse button (0 left, 1 right) at a screen point, seen in the next frame.</summary>
    public static void Press(Vector3 screenPoint, int mouseButton = 0)
    {
      mousePosition = screenPoint;
      queuedButton = mouseButton;
      pressQueued = true;
    }

    /// <summary>Host: holds a key (or Mouse0) down, or lets it go.</summary>
    public static void Hold(KeyCode key, bool isDown) { if (isDown) held.Add(key); else held.Remove(key); }

    /// <summary>Host: sets an axis (e.g. "Mouse ScrollWheel") until set again.</summary>
    public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

    internal static void NextFrame()
    {
      up = upQueued;
      upQueued = false;
      down = pressQueued;
      if (down) { button = queuedButton; upQueued = true; }
      pressQueued = false;
    }

    internal static void Reset()
    {
      held.Clear(); axes.Clear();
      pressQueued = upQueued = down = up = false;
      mousePosition = Vector3.zero;
    }
  }
}
