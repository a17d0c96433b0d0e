// Stand-ins for 2D Toolkit's UI: tk2dUIItem (a button and its events), tk2dUIBaseItemControl,
// tk2dUIToggleButton, tk2dUIScrollableArea, and tk2dCamera (the screen's extents in world units).
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
  public event Action OnDown;
  public event Action OnUp;
  public event Action OnRelease;
  public event Action<tk2dUIItem> OnDownUIItem;
  public event Action<tk2dUIItem> OnUpUIItem;
}

public abstract class tk2dUIBaseItemControl : MonoBehaviour
{
  public tk2dUIItem uiItem;
}

public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
  public bool IsOn { get; set; }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
  public float ContentLength { get; set; }
  public float VisibleAreaLength { get; set; } = 16;
  public float Value { get; set; }
}

public class tk2dCamera : MonoBehaviour
{
  /// <summary>The screen in world units, from the bottom-left corner.</summary>
  public Rect ScreenExtents
  {
    get
    {
      var cam = GetComponent<Camera>();
      float h = cam.orthographicSize * 2;
      return new Rect(0, 0, h * cam.aspect, h);
    }
  }
}
