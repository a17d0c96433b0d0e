/*
 * A level-editor grid cell that paints, loads and erases blocks, layers and numbered in and out
 * teleporters, plus a static holder of the editor state that the cells share. The palette item
 * chosen in LEItem is stored in LEHelper.CurrentItem. UpdateCell copies that item into the cell
 * when the pointer enters with the left button held, and Remove erases on a right-click. Each
 * frame, Update polls the mouse wheel to cycle teleporter numbers and the right button to erase,
 * both only while the pointer is over this cell. Init must run before painting, because Index
 * locates the neighbours that a cake spans.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LECell : MonoBehaviour
{
    public Image defaultImg;
    public Image blockImage;
    public Image layerImage;
    public Image selectionImg;
    public Image telePorterIn;
    public Image telePorterOut;
    public Text inTelePorterNumber;
    public Text outTelePorterNumber;

    /// <summary>
    /// Slot 0 holds the in-teleporter number and slot 1 the out-teleporter number. 0 means none,
    /// and painted or scrolled numbers stay within 1 to 16.
    /// </summary>
    public int[] teleportNumberArray = new int[2];

    public bool isUseValue;

    public bool isUseLife;

    public int life;

    public int blockIndex;
    public int layerIndex;

    /// <summary>
    /// Position in the cell list passed to Init; UpdateCell uses it to find neighbouring cells in
    /// LevelEditorSceneHandler.Instance.cells.
    /// </summary>
    public int Index { get; private set; }

    public Point PT { get; private set; }

    public int X { get { return PT.X; } }
    public int Y { get { return PT.Y; } }

    /// <summary>
    /// Set and cleared by the pointer callbacks; the wheel and eraser polling in Update act only
    /// while it is true.
    /// </summary>
    private bool isMouseOver;

    // Update is called once per frame
    void Update()
    {
        TrackingMouseWheel();
        TrackingEraser();
    }

    /// <summary>
    /// Marks hover, then paints only when the left button is already held, so dragging across cells
    /// paints each one it enters.
    /// </summary>
    public void OnPointerEnter()
    {
        isMouseOver = true;

        if(!Input.GetKey(KeyCode.Mouse0))
        { 
            return;
        }

        UpdateCell();
    }

    public void OnPointerExit()
    {
        isMouseOver = false;
    }

    public void ActiveSelection(bool active)
    {
        selectionImg.gameObject.SetActive(active);
    }

    /// <summary>
    /// Loads saved values into the cell. A zero block, layer or teleporter leaves the matching
    /// image as it was rather than hiding it, and the image arguments only supply sprites.
    /// </summary>
    public void SetCell(int blocker, int layer, int blockerLife, Image blockImg, Image layerImg, int inTelePort, int outTeleport)
    {
        blockIndex = blocker;
        layerIndex = layer;
        life = blockerLife;

        if (blockIndex != 0)
        {
            blockImage.gameObject.SetActive(true);
            blockImage.sprite = blockImg.sprite;
        }

        if(layerIndex != 0)
        {
            layerImage.gameObject.SetActive(true);
            layerImage.sprite = layerImg.sprite;

            // Layer 3 cannot share a cell with a block, so the block is hidden and cleared;
            // UpdateCell keeps the same rule in both directions.
            if(layerIndex == 3)
            {
                blockImage.gameObject.SetActive(false);
                blockIndex = 0;
            }
        }

        if(inTelePort != 0)
        {
            telePorterIn.gameObject.SetActive(true);
            telePorterIn.sprite = GetTeleportSprite(inTelePort);
            inTelePorterNumber.text = inTelePort.ToString();
            teleportNumberArray[0] = inTelePort;
        }

        if(outTeleport != 0)
        {
            telePorterOut.gameObject.SetActive(true);
            telePorterOut.sprite = GetTeleportSprite(outTeleport);
            outTelePorterNumber.text = outTeleport.ToString();
            teleportNumberArray[1] = outTeleport;
        }

    }


    /// <summary>
    /// Applies LEHelper.CurrentItem to the cell and does nothing when no item is selected.
    /// Teleporter items set only the in or out slot, cake items write a 2-by-2 group of cells, and
    /// other items set the block or layer plus the value and life flags.
    /// </summary>
    public void UpdateCell()
    {
        if (LEHelper.CurrentItem == null)
        {
            return;
        }

        LEItem curItem = LEHelper.CurrentItem;

        // 텔레포트일 경우
        if (curItem.isTelePort)
        {
            if (curItem.telePortType == CellContainerManager.TELEPORT_TYPE.IN)
            {
                telePorterIn.gameObject.SetActive(true);
                telePorterIn.sprite = GetTeleportSprite(curItem.telePortNum);
                teleportNumberArray[0] = curItem.telePortNum;
                inTelePorterNumber.text = curItem.telePortNum.ToString();
                // Advances the selected item's number so the next teleporter painted gets the
                // following number.
                ChangeTeleportItemValue();
            }
            else if(curItem.telePortType == CellContainerManager.TELEPORT_TYPE.OUT)
            {
                telePorterOut.gameObject.SetActive(true);
                telePorterOut.sprite = GetTeleportSprite(curItem.telePortNum);
                teleportNumberArray[1] = curItem.telePortNum;
                outTelePorterNumber.text = curItem.telePortNum.ToString();
                ChangeTeleportItemValue();
            }
        }

        else if(curItem.isCake)
        {
            // Cells listed in CakeIncreatableCell never take a cake.
            if(CellContainerManager.Instance.CakeIncreatableCell.Contains(Index))
            {
                return;
            }

            // A cake is refused if any of its four cells holds layer 3. The neighbours are read at
            // Index - 1, Index + 8 and Index + 9, so those indices must exist in the cells list.
            if(layerIndex == 3 || (LevelEditorSceneHandler.Instance.cells[Index - 1].layerIndex == 3) || (LevelEditorSceneHandler.Instance.cells[Index + 8].layerIndex == 3) || (LevelEditorSceneHandler.Instance.cells[Index + 9].layerIndex == 3))
            {
                return;
            }

            LECell[] cakeCells = new LECell[4];

            cakeCells[0] = this;
            cakeCells[1] = LevelEditorSceneHandler.Instance.cells[Index - 1];
            cakeCells[2] = LevelEditorSceneHandler.Instance.cells[Index + 8];
            cakeCells[3] = LevelEditorSceneHandler.Instance.cells[Index + 9];

            // This cell gets the item's TypeIndex, and since blockIndex now holds that value the
            // other three count down from it: with TypeIndex 20 the cells get 20, 23, 22 and 21,
            // and each sprite is looked up by that block index.
            cakeCells[0].blockIndex = curItem.TypeIndex;
            cakeCells[1].blockIndex = blockIndex + 3;
            cakeCells[2].blockIndex = blockIndex + 2;
            cakeCells[3].blockIndex = blockIndex + 1;

            for (int i = 0; i < cakeCells.Length; i++)
            {
                cakeCells[i].blockImage.gameObject.SetActive(true);
                cakeCells[i].blockImage.sprite = LevelEditorSceneHandler.Instance.blockImages[cakeCells[i].blockIndex].sprite;
                cakeCells[i].isUseValue = curItem.isUseValue;
                cakeCells[i].isUseLife = curItem.isUseLife;
                cakeCells[i].life = curItem.life;
            }
        }
        else
        {
            if (curItem.type == LEItem.TYPE.BLOCK)
            {
                blockIndex = curItem.TypeIndex;
                blockImage.gameObject.SetActive(true);
                blockImage.sprite = curItem.Icon.sprite;

                // A block replaces layer 3, clearing it.
                if (layerIndex == 3)
                {
                    layerImage.gameObject.SetActive(false);
                    layerIndex = 0;
                }
            }
            else if (curItem.type == LEItem.TYPE.LAYER)
            {
                layerIndex = curItem.TypeIndex;

                if (layerIndex == 3)
                {
                    blockImage.gameObject.SetActive(false);
                    blockIndex = 0;
                }

                layerImage.gameObject.SetActive(true);
                layerImage.sprite = curItem.Icon.sprite;
            }

            isUseValue = curItem.isUseValue;
            isUseLife = curItem.isUseLife;
            life = curItem.Life;
        }
    }

    public void Init(int index, int xSize, int ySize)
    {

        Index = index;
        // Converts the flat index to column and row: index 13 with xSize 9 gives (4, 1).
        PT = new Point(index % xSize, index / xSize);

        ResetImages(false);
    }

    /// <summary>
    /// Maps teleporter numbers onto eight sprites by number modulo 8: 1 and 9 use sprite 0, 7 and
    /// 15 use sprite 6, and 8, 16 or 0 give -1, which falls through to sprite 7.
    /// </summary>
    private Sprite GetTeleportSprite(int teleportNumber)
    {
        int idx = (teleportNumber % 8) - 1;

        if (idx == -1)
        {
            return CellContainerManager.Instance.telePortImageList[7].GetComponent<Image>().sprite;
        }

        return CellContainerManager.Instance.telePortImageList[idx].GetComponent<Image>().sprite;
    }

    /// <summary>
    /// Scrolling over a cell with a visible teleporter steps its number through 1 to 16 with
    /// wrap-around. Scrolling up adds one (16 goes to 1) and scrolling down subtracts one (1 goes
    /// to 16). Holding Left Control targets the out teleporter, otherwise the in teleporter; a
    /// hidden teleporter ignores the wheel.
    /// </summary>
    private void TrackingMouseWheel()
    {
        if (!isMouseOver)
        {
            return;
        }

        float scroll = Input.GetAxis("Mouse ScrollWheel");

        if (scroll == 0)
        {
            return;
        }

        if(scroll > 0)
        {
            if(Input.GetKey(KeyCode.LeftControl))
            {

                if (!telePorterOut.gameObject.activeSelf)
                {
                    return;
                }

                if(teleportNumberArray[1] != 16)
                {
                    teleportNumberArray[1] += 1;
                }
                else
                {
                    teleportNumberArray[1] = 1;
                }

                telePorterOut.sprite = GetTeleportSprite(teleportNumberArray[1]);
                outTelePorterNumber.text = teleportNumberArray[1].ToString();
                // The selected item's number advances by one on every wheel step, whichever way
                // the wheel turns.
                ChangeTeleportItemValue();
            }
            else
            {
                if (!telePorterIn.gameObject.activeSelf)
                {
                    return;
                }

                if (teleportNumberArray[0] != 16)
                {
                    teleportNumberArray[0] += 1;
                }
                else
                {
                    teleportNumberArray[0] = 1;
                }

                telePorterIn.sprite = GetTeleportSprite(teleportNumberArray[0]);
                inTelePorterNumber.text = teleportNumberArray[0].ToString();
                ChangeTeleportItemValue();
            }
        }
        else if(scroll < 0)
        {
            if (Input.GetKey(KeyCode.LeftControl))
            {

                if (!telePorterOut.gameObject.activeSelf)
                {
                    return;
                }

                if (teleportNumberArray[1] != 1)
                {
                    teleportNumberArray[1] -= 1;
                }
                else
                {
                    teleportNumberArray[1] = 16;
                }

                telePorterOut.sprite = GetTeleportSprite(teleportNumberArray[1]);
                outTelePorterNumber.text = teleportNumberArray[1].ToString();
                ChangeTeleportItemValue();
            }
            else
            {
                if (!telePorterIn.gameObject.activeSelf)
                {
                    return;
                }

                if (teleportNumberArray[0] != 1)
                {
                    teleportNumberArray[0] -= 1;
                }
                else
                {
                    teleportNumberArray[0] = 16;
                }

                telePorterIn.sprite = GetTeleportSprite(teleportNumberArray[0]);
                inTelePorterNumber.text = teleportNumberArray[0].ToString();
                ChangeTeleportItemValue();
            }
        }
    }

    private void TrackingEraser()
    {
        if (!isMouseOver)
        {
            return;
        }

        // Each right-click removes one element from the cell, in the order ResetImages(true)
        // decides.
        if(Input.GetMouseButtonDown(1))
        {
            Remove(true);
        }
    }

    /// <summary>
    /// Does nothing unless a palette item is selected. With isClickOneCell it removes one element;
    /// otherwise it clears the data and every image.
    /// </summary>
    public void Remove(bool isClickOneCell = false)
    {
        if (LEHelper.CurrentItem == null)
        {
            return;
        }

        if (isClickOneCell)
        {
            ResetImages(true);
        }
        else
        {
            ResetAll();
        }
    }

    public void ResetAll()
    {
        ResetAllData();
        ResetImages();
    }


    private void ResetAllData()
    {
        isUseValue = false;
        isUseLife = false;
        life = 0;
        blockIndex = 0;
        layerIndex = 0;
    }

    /// <summary>
    /// With isClickOneCell, it removes the in teleporter if shown, else the out teleporter, else
    /// the block and layer with their data, so repeated clicks clear them in that order. Without
    /// it, it hides all images and clears the teleporter numbers but leaves block, layer and life
    /// data alone; ResetAll clears those first.
    /// </summary>
    private void ResetImages(bool isClickOneCell = false)
    {
        if (isClickOneCell)
        {
            if (telePorterIn.gameObject.activeSelf)
            {
                teleportNumberArray[0] = 0;
                telePorterIn.gameObject.SetActive(false);
            }
            else if (telePorterOut.gameObject.activeSelf)
            {
                teleportNumberArray[1] = 0;
                telePorterOut.gameObject.SetActive(false);
            }
            else
            {
                blockImage.gameObject.SetActive(false);
                layerImage.gameObject.SetActive(false);
                ResetAllData();
            }
        }
        else
        {
            teleportNumberArray[0] = 0;
            teleportNumberArray[1] = 0;
            telePorterIn.gameObject.SetActive(false);
            telePorterOut.gameObject.SetActive(false);
            blockImage.gameObject.SetActive(false);
            layerImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Steps the selected item's telePortNum by one, wrapping 16 back to 1, so consecutive
    /// teleporters get consecutive numbers; it is skipped when nothing is selected.
    /// </summary>
    private void ChangeTeleportItemValue()
    {
        LEItem curtItem = LEHelper.CurrentItem;

        if (curtItem == null)
        {
            return;
        }

        if(curtItem.telePortNum == 16)
        {
            curtItem.telePortNum = 1;
        }
        else
        {
            curtItem.telePortNum += 1;
        }
    }

}

/// <summary>
/// Editor state shared through static access: LEItem sets CurrentItem when chosen, and every LECell
/// reads it when painting or erasing.
/// </summary>
public static class LEHelper
{
    public static LEItem CurrentItem { get; set; }

    public static List<LECell> Cells { get; set; }

    public static LECell SelectedCell { get; set; }




    /// <summary>
    /// Four orthogonal neighbour offsets, one step along each axis direction.
    /// </summary>
    public static Point[] direction = new Point[] {
    new Point(-1,0),
    new Point(0, -1),
    new Point(1, 0),
    new Point(0, 1),
    };

    public static List<LECell> conveyorList = new List<LECell>();
}
