/*
 * Places a pooled teleporter marker on a grid cell. It shows an entrance sprite and light, an exit
 * sprite and light, or both, chosen by teleporter numbers. LogicalCrushBlock clears the state and
 * returns the object to the pool.
 */
using UnityEngine;

public class TeleportManager : BMRecycler
{
	public tk2dSprite inTeleportImage;
	public tk2dSprite outTeleportImage;
	const float TELEPORT_Z_POS = -0.5f;

	/// <summary>
	/// Coordinates of -1 and numbers of 0 mean unplaced or unused, and LogicalCrushBlock sets them
	/// back to these values.
	/// </summary>
	public int x = -1;
	public int y = -1;
	public int myInTeleNumber = 0;
	public int myOutTeleNumber = 0;
	public SpriteRenderer inLight;
	public SpriteRenderer outLight;
	public Sprite[] sprites;

	Color[] colors = new Color[]{
		new Color		(243f/255f,83f/255f,104f/255f,150f/255f),
		new Color		(64f/255f,119f/255f,245f/255f,150f/255f),
		new Color		(70f/255f,247f/255f,155f/255f,150f/255f),
		new Color		(254f/255f,135f/255f,230f/255f,150f/255f),
		new Color		(39f/255f,249f/255f,254f/255f,150f/255f),
		new Color		(180f/255f,116f/255f,1f,150f/255f),
		new Color		(142f/255f,64f/255f,134f/255f,150f/255f),
		new Color		(1,236f/255f,68f/255f,150f/255f)
	};

	public void Init( int inValue, int outValue, int _x, int _y )
	{
		// A zero value leaves that side's sprite and number untouched; both sides are hidden again
		// only by LogicalCrushBlock.
		if( inValue != 0 ) {
			inTeleportImage.spriteName = "teleport_" + GetTeleporterSpriteName( inValue );

			inTeleportImage.transform.localPosition = new Vector3( 0, 1.18f, 0 );
			inTeleportImage.scale = new Vector3( 0.62f, 0.72f, 1 );
			inLight.color = colors[ GetColorNum( inValue ) ];

			inTeleportImage.gameObject.SetActive( true );
			myInTeleNumber = inValue;
		}

		if( outValue != 0 ) {
			outTeleportImage.spriteName = "teleport_" + GetTeleporterSpriteName( outValue );

			outTeleportImage.transform.localPosition = new Vector3( 0, 0.04f, 0 );
			outTeleportImage.scale = new Vector3( 0.62f, 0.72f, 1 );
			outLight.color = colors[ GetColorNum( outValue ) ];

			outTeleportImage.gameObject.SetActive( true );
			myOutTeleNumber = outValue;
		}

		x = _x;
		y = _y;
		Vector3 orgPos = GetPos(x, y);
		orgPos.z = TELEPORT_Z_POS;
		transform.localPosition = orgPos;
	}

	string GetTeleporterSpriteName( int teleportNum )
	{
		// Numbers wrap every eight onto sprites 1 to 8: 9 gives 1, and 16 gives 8 because a
		// remainder of 0 maps to 8.
		int resultValue = teleportNum % 8;

		if( resultValue == 0 ) return "8";
		else return resultValue.ToString();
	}

	public Vector3 GetPos(float x, float y)
	{
		// Offsets x by half a cell before scaling, so column 2, row 3 maps to (2.5, 3) times
		// CELL_SCALE.
		return new Vector3( x + 0.5f, y ) * RNAccessOption.CELL_SCALE;
	}

	public void LogicalCrushBlock()
	{
		x = -1;
		y = -1;
		myInTeleNumber = 0;
		myOutTeleNumber = 0;

		inTeleportImage.gameObject.SetActive(false);
		outTeleportImage.gameObject.SetActive(false);
		BMPool.Abandon(gameObject);
	}

	int GetColorNum( int myTeleNum )
	{
		int colorIndex = 0;

		// Numbers 1-16 pair up eight apart onto colors indices 0-7, matching the sprite wrap; any
		// other value falls back to index 0.
		if( myTeleNum == 1 || myTeleNum == 9 ) 			colorIndex = 0;
		else if( myTeleNum == 2 || myTeleNum == 10 ) 	colorIndex = 1;
		else if( myTeleNum == 3 || myTeleNum == 11 ) 	colorIndex = 2;
		else if( myTeleNum == 4 || myTeleNum == 12 ) 	colorIndex = 3;
		else if( myTeleNum == 5 || myTeleNum == 13 ) 	colorIndex = 4;
		else if( myTeleNum == 6 || myTeleNum == 14 ) 	colorIndex = 5;
		else if( myTeleNum == 7 || myTeleNum == 15 ) 	colorIndex = 6;
		else if( myTeleNum == 8 || myTeleNum == 16 ) 	colorIndex = 7;

		return colorIndex;
	}
}
