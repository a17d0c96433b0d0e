using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level editor ("LevelEditorScene"): the 9 x 9 cells and the block images they paint with.
/// </summary>
public class LevelEditorSceneHandler : MonoBehaviour
{
    public static LevelEditorSceneHandler Instance { get; private set; }

    public LECell[] cells;
    public Image[] blockImages;

    void Awake()
    {
        Instance = this;
    }
}
