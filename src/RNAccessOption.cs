/*
 * Holds board layout constants and screen-fitting helpers. CELL_SCALE is computed once, on first
 * read, from the main tk2d camera's screen extents and the ad banner height, and is then cached.
 * SetButtonPosition pins an object to the bottom centre above any banner, and GetCoinTextScale
 * shrinks text as a value gains digits.
 */
using UnityEngine;
using PriveLio.Diagnostics;
using BMCommon;
using PriveLio.Store;

public static class RNAccessOption
{
	// do not reference
	public static int 	CELL_X			= RNGenerator.SX;
	public static int 	CELL_Y			= RNGenerator.SY;
	public static float TOP_MARGIN		= 5;

	static public float CELL_SCALE
	{
		get 
		{
			// Zero means the value has not been computed yet, and once set it stays fixed for the
			// rest of the run.
			if( _CELL_SCALE == 0 )
			{
				Camera cam = Camera.main;
				var cam_ = cam.gameObject.GetComponent<tk2dCamera>();
				
				var bannerHeight_pixel = 0.0f;

				bannerHeight_pixel = AdManager.GetBannerHeightInPixel();

				var width  = cam_.ScreenExtents.width;
				var height = cam_.ScreenExtents.height;
				
				// Converts the banner height from pixels to world units using its ratio to the
				// camera's pixel height.
				bannerHeight_pixel = bannerHeight_pixel / cam.pixelHeight * height;

				
				// Fits ten cells across the free height and ten across the width, and takes the
				// smaller size. For example, with world height 10, width 6 and a 100-pixel banner
				// on a 1000-pixel screen, H = (10 - 1 - 5) / 10 = 0.4 and W = 0.6, so the result
				// is 0.4.
				float H   = (height - bannerHeight_pixel - TOP_MARGIN) / 10f;
				float W   = width / 10f;
				if(W > H)
					_CELL_SCALE = H;
				else
					_CELL_SCALE = W;
			}
			return _CELL_SCALE;
		}
	}
	
	public static float AUTO_HINT_SEC = 5f;
	public static float AUTO_HINT_FREQ = 0.5f;
	public static float ITEM_NOTI_SEC = 7.5f;
	public static float ITEM_NOTI_FREQ = 0.5f;
	
	private static float _CELL_SCALE = 0;
	
	private static int GetSignificantUnitPosition(int val, int unit)
    {
        // Counts how many times val can be divided by unit before it drops below unit, so 12345
        // with unit 10 gives 4.
        var result = 0;
   	    while(val >= unit)
        {
            val /= unit;
            result++;
        }
        return result;
    }

	public static void SetButtonPosition(GameObject go, Camera cam)
	{
		Debugger.Assert(go!=null, "AccessOption.SetButtonPosition: go is null");
		Debugger.Assert(cam!=null, "AccessOption.SetButtonPosition: cam is null");
		var cam_ = cam.gameObject.GetComponent<tk2dCamera>();
		var bannerHeight_pixel = 0.0f;
		var bannerHeight_world = 0.0f;
		// Adds the banner offset only when UncleBill.IsRich is false; otherwise the object sits at
		// the very bottom.
		if( !UncleBill.IsRich )
		{
			bannerHeight_pixel = AdManager.GetBannerHeightInPixel();
			bannerHeight_world = BMTool.ConvertPixelToWorldLength(cam, bannerHeight_pixel);
			bannerHeight_world -= 0.05f;	// synchronize
		}
		var screenWorld = cam_.ScreenExtents;
		
		var pos = Vector3.zero;
		pos.x = screenWorld.width * 0.5f;
		pos.y = screenWorld.yMin + bannerHeight_world;
		
		go.transform.localPosition = pos;
	}

    public static Vector3 GetCoinTextScale(int val, int unit)
    {
        var exp = GetSignificantUnitPosition(val, unit);
        // Up to an exponent of 2 the scale is 0.75, and each further step takes off 0.07, so an
        // exponent of 4 gives 0.61.
        return (exp <= 2) ? (Vector3.one * 0.75f) : (Vector3.one * (0.75f - ((exp - 2) * 0.07f)));
    }
}
