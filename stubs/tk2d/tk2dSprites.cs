// Stand-ins for 2D Toolkit's sprites: tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite and
// tk2dSpriteAnimator. Plain components that hold what is set on them; sprite ids come from one
// name table shared by all sprites. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
  static readonly Dictionary<string, int> spriteIds = new Dictionary<string, int>();
  static readonly List<string> spriteNames = new List<string>();
  int id = -1;

  public Color color { get; set; } = Color.white;
  public Vector3 scale { get; set; } = Vector3.one;

  /// <summary>The id of a sprite name in the one name table; a new name gets the next id.</summary>
  public int GetSpriteIdByName(string name)
  {
    int found;
    if (!spriteIds.TryGetValue(name, out found))
    {
      found = spriteNames.Count;
      spriteIds[name] = found;
      spriteNames.Add(name);
    }
    return found;
  }

  public int spriteId
  {
    get { return id; }
    set { id = value; }
  }

  public string spriteName
  {
    get { return id < 0 || id >= spriteNames.Count ? null : spriteNames[id]; }
    set { id = GetSpriteIdByName(value); }
  }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
  public Vector2 dimensions { get; set; } = new Vector2(21, 17);
}

public class tk2dSpriteAnimator : MonoBehaviour
{
  public string playing { get; private set; }

  public void Play(string name) { playing = name; }
}
