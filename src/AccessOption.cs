/*
 * Static layout values for the board and buttons. CELL_SCALE works out, on first read, a cell size
 * that fits the main tk2d camera's extents minus the ad banner and TOP_MARGIN. SetButtonPosition
 * pins an object to the bottom centre, above the banner. GetCoinTextScale shrinks text as a value
 * gains digits in the given base.
 */
using UnityEngine;
using BMCommon;
using PriveLio.Context;

public static class AccessOption
{
  public static int CELL_X = Generator.SX;
  public static int CELL_Y = Generator.SY;

  public static float TOP_MARGIN = 5.0f;
  
  /// <summary>
  /// Zero means not yet computed; the first read caches the result, so later screen or banner
  /// changes are not picked up.
  /// </summary>
  private static float _CELL_SCALE = 0.0f;
  public static float CELL_SCALE
  {
    get
    {
      if (_CELL_SCALE == 0.0f)
      {
        Camera cam = Camera.main;
        tk2dCamera c = cam.gameObject.GetComponent<tk2dCamera>();

        float _bannerHeight = 0.0f;

        _bannerHeight = AdManager.GetBannerHeightInPixel();

        float screenWidth = c.ScreenExtents.width;
        float screenHeight = c.ScreenExtents.height;

        // Converts pixels to extents units by ratio: a 100-pixel banner on a 1000-pixel-high
        // camera with extents height 36 becomes 3.6.
        _bannerHeight = _bannerHeight / cam.pixelHeight * screenHeight;

        float MaxCellByHeight = (screenHeight - _bannerHeight - TOP_MARGIN) / 10f;
        float MaxCellByWidth = screenWidth / 10f;
        // Keeps the smaller tenth: extents 20 wide by 36 high with no banner give (36 - 5) / 10 =
        // 3.1 by height and 2 by width, so the scale is 2.
        if (MaxCellByWidth > MaxCellByHeight) _CELL_SCALE = MaxCellByHeight;
        else _CELL_SCALE = MaxCellByWidth;
      }
      
      return _CELL_SCALE;
    }
  }

  public static float AUTO_HINT_SEC = 5;
  public static float AUTO_HINT_FREQ = 0.5f;

  public static float ITEM_NOTI_SEC = 7.5f;
  public static float ITEM_NOTI_FREQ = 0.5f;

  /// <summary>
  /// Counts how many times val divides by unit before dropping below it, so 123456 in base 10 gives
  /// 5, and any val below unit gives 0.
  /// </summary>
  private static int GetSignificantUnitPosition(int val, int unit) {
    int pos = 0;
    
    while (val >= unit) {
      val = val / unit;
      pos++;
    }
    
    return pos;
  }

  public static void SetButtonPosition(GameObject go, Camera cam) {
    PriveLio.Diagnostics.Debugger.Assert(go != null, "AccessOption.SetButtonPosition: go is null");
    PriveLio.Diagnostics.Debugger.Assert(cam != null, "AccessOption.SetButtonPosition: cam is null");
    
    var c = cam.gameObject.GetComponent<tk2dCamera>();
    var bannerHeight = 0.0f;
    var bannerHeightWorld = 0.0f;

    if (!PriveLio.Store.UncleBill.IsRich) {
      bannerHeight = AdManager.GetBannerHeightInPixel();
      bannerHeightWorld = BMTool.ConvertPixelToWorldLength(cam, bannerHeight);
      bannerHeightWorld -= 0.05f;		// small gap
    }

    var rect = c.ScreenExtents;
    var newPos = Vector3.zero;
    
    newPos.x = rect.width * 0.5f;
    newPos.y = rect.yMin + bannerHeightWorld;
    
    go.transform.localPosition = newPos;
  }

  public static Vector3 GetCoinTextScale(int val, int unit) {
    var pos = GetSignificantUnitPosition(val, unit);

    if (pos > 2) {
      // Position 5, as for 123456 in base 10, gives 0.75 - 3 * 0.07 = 0.54, while positions 0 to 2
      // keep 0.75.
      return Vector3.one * (0.75f - ((pos - 2) * 0.07f));
    }
    
    return Vector3.one * 0.75f;
  }
}
