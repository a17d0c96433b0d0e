using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level editor ("LevelEditorScene"): the 9 x 9 cells, the block images they paint with (one
/// per block code) and the palette of items that paint them.
/// </summary>
public class LevelEditorSceneHandler : MonoBehaviour
{
    const int SIZE = 9;
    const int BLOCK_CODES = 112;

    public static LevelEditorSceneHandler Instance { get; private set; }

    public LECell[] cells = new LECell[SIZE * SIZE];
    public Image[] blockImages = new Image[BLOCK_CODES];

    void Awake()
    {
        Instance = this;

        for (int i = 0; i < blockImages.Length; i++)
        {
            blockImages[i] = new GameObject("block_" + i).AddComponent<Image>();
            blockImages[i].transform.SetParent(transform);
            blockImages[i].sprite = new Sprite { name = blockImages[i].name };
        }

        GameObject container = new GameObject("CellContainer");
        container.transform.SetParent(transform);
        container.AddComponent<CellContainerManager>();

        for (int i = 0; i < cells.Length; i++)
        {
            cells[i] = BMPool.GetItem("LECell", container.transform).GetComponent<LECell>();
            cells[i].Init(i, SIZE, SIZE);
        }

        // Move bombs (codes 40 to 45, one per colour) take a life; layers 1 to 3 are bubble, cage
        // and no cell; a cake is the four codes 71 to 74.
        LEItem moveBomb = AddItem("MoveBombItem", LEItem.TYPE.BLOCK, 40, BlockSprites(40, 6));
        moveBomb.isUseLife = true;
        AddItem("LayerItem", LEItem.TYPE.LAYER, 1, new Sprite { name = "layer_1" }, new Sprite { name = "layer_2" }, new Sprite { name = "layer_3" });
        AddItem("CakeItem", LEItem.TYPE.BLOCK, 71, BlockSprites(71, 1)).isCake = true;
        AddTeleportItem("TeleportInItem", CellContainerManager.TELEPORT_TYPE.IN);
        AddTeleportItem("TeleportOutItem", CellContainerManager.TELEPORT_TYPE.OUT);
    }

    Sprite[] BlockSprites(int startIndex, int count)
    {
        return blockImages.Skip(startIndex).Take(count).Select(image => image.sprite).ToArray();
    }

    /// <summary>
    /// A palette entry painting codes from startIndex on, one variant per sprite; its icon shows
    /// the first variant, its variants closed.
    /// </summary>
    LEItem AddItem(string itemName, LEItem.TYPE type, int startIndex, params Sprite[] variantSprites)
    {
        GameObject go = BMPool.GetItem("LEItem", transform);
        go.name = itemName;

        LEItem item = go.GetComponent<LEItem>();
        item.type = type;
        item.startIndex = startIndex;
        item.isUseValue = variantSprites.Length > 1;

        for (int i = 0; i < variantSprites.Length; i++)
        {
            item.variantImages[i].sprite = variantSprites[i];
        }

        item.UpdateImage(item.variantImages[0]);
        item.SetVariantsActive(false);
        return item;
    }

    void AddTeleportItem(string itemName, CellContainerManager.TELEPORT_TYPE teleportType)
    {
        LEItem item = AddItem(itemName, LEItem.TYPE.TELEPORTER, 0, CellContainerManager.Instance.telePortImageList[0].GetComponent<Image>().sprite);
        item.isTelePort = true;
        item.telePortType = teleportType;
        item.SetTelePortNumber(1);
    }
}
