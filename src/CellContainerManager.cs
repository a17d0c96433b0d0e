using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level editor's cell container: which cells can take a cake, and the teleport images.
/// </summary>
public class CellContainerManager : MonoBehaviour
{
    public enum TELEPORT_TYPE { IN, OUT }

    public static CellContainerManager Instance { get; private set; }

    public List<int> CakeIncreatableCell = new List<int>();

    /// <summary>
    /// One image per teleporter colour, for numbers 1 to 8; higher numbers reuse them.
    /// </summary>
    public GameObject[] telePortImageList = new GameObject[8];

    void Awake()
    {
        Instance = this;

        // A cake also covers the cell to the left and the two below, so the left column and the
        // bottom row of the 9 x 9 board can't take one.
        for (int i = 0; i < 9 * 9; i++)
        {
            if (i % 9 == 0 || i / 9 == 8)
            {
                CakeIncreatableCell.Add(i);
            }
        }

        for (int i = 0; i < telePortImageList.Length; i++)
        {
            Image image = new GameObject("teleport_" + (i + 1)).AddComponent<Image>();
            image.transform.SetParent(transform);
            image.sprite = new Sprite { name = image.name };
            telePortImageList[i] = image.gameObject;
        }
    }
}
