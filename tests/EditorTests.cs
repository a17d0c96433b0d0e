/*
 * Drives the level editor scene with messages, held keys, wheel input and run frames, then checks
 * what each cell holds. It covers painting by drag, teleport numbers changed by the wheel, erasing
 * with right clicks, the four-cell cake and clearing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests
{
    /// <summary>
    /// Starts the host on the level editor scene and runs one frame before reading the handler's
    /// cells; each test calls it first.
    /// </summary>
    static LECell[] OpenEditor()
    {
        TestHost.Start();
        Scene.ChangeTo("LevelEditorScene");
        Engine.RunFrames(1);
        return LevelEditorSceneHandler.Instance.cells;
    }

    static LEItem Item(string name)
    {
        return GameObject.Find(name).GetComponent<LEItem>();
    }

    [Fact]
    public void DraggingWithTheButtonDownPaintsTheCurrentItemOnACell()
    {
        var cells = OpenEditor();
        // Two PlusLife calls give the bomb life 2, and its variant 1 paints block index 41, as the
        // checks below expect.
        var bomb = Item("MoveBombItem");
        bomb.SendMessage("PlusLife");
        bomb.SendMessage("PlusLife");
        // A variant button selects the variant and shows its image on the item.
        bomb.SendMessage("OnSelectedAnotherType", 1);
        bomb.UpdateImage(bomb.variantImages[1]);

        // Entering cell 10 before Mouse0 is held leaves it empty, while entering cell 11 with the
        // button held paints the current item there.
        cells[10].SendMessage("OnPointerEnter");
        Input.Hold(KeyCode.Mouse0, true);
        cells[11].SendMessage("OnPointerEnter");

        Assert.Equal(0, cells[10].blockIndex);
        Assert.Equal(41, cells[11].blockIndex);
        Assert.Equal(2, cells[11].life);
        Assert.True(cells[11].isUseLife);
        Assert.True(cells[11].blockImage.gameObject.activeSelf);
        Assert.Same(LevelEditorSceneHandler.Instance.blockImages[41].sprite, cells[11].blockImage.sprite);
    }

    [Fact]
    public void TheWheelRenumbersAPlacedTeleportAndARightClickErasesOneLayerAtATime()
    {
        var cells = OpenEditor();
        // Each pick is painted on cell 20, so that cell ends with a layer and both teleport ends.
        foreach (var name in new[] { "LayerItem", "TeleportInItem", "TeleportOutItem" })
        {
            Item(name).OnSelectedEmpty(0);
            cells[20].UpdateCell();
        }
        cells[20].SendMessage("OnPointerEnter");

        // teleportNumberArray holds the in number and then the out number. Here the plain wheel
        // and the wheel with LeftControl held leave 3 and 16, and cell 21 stays at zero.
        Input.SetAxis("Mouse ScrollWheel", 0.1f);
        Engine.RunFrames(2);
        Input.Hold(KeyCode.LeftControl, true);
        Input.SetAxis("Mouse ScrollWheel", -0.1f);
        Engine.RunFrames(1);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.Equal(new[] { 3, 16 }, cells[20].teleportNumberArray);
        Assert.Equal("16", cells[20].outTelePorterNumber.text);
        Assert.Equal(0, cells[21].teleportNumberArray.Sum());

        // Each right click removes one thing from the cell: first the in number, then the out
        // number, then the layer, whose image is hidden.
        Input.Press(Input.mousePosition, 1);
        Engine.RunFrames(1);
        Assert.Equal(new[] { 0, 16 }, cells[20].teleportNumberArray);
        Input.Press(Input.mousePosition, 1);
        Engine.RunFrames(1);
        Assert.Equal(new[] { 0, 0 }, cells[20].teleportNumberArray);
        Assert.Equal(1, cells[20].layerIndex);
        Input.Press(Input.mousePosition, 1);
        Engine.RunFrames(1);
        Assert.Equal(0, cells[20].layerIndex);
        Assert.False(cells[20].layerImage.gameObject.activeSelf);
    }

    [Fact]
    public void TheWheelRenumbersALoadedTeleportWithNoItemSelected()
    {
        var cells = OpenEditor();
        // SetCell loads a teleport in number of 5 with no item picked, and one wheel step raises
        // it to 6.
        cells[30].SetCell(0, 0, 0, null, null, 5, 0);
        cells[30].SendMessage("OnPointerEnter");

        Input.SetAxis("Mouse ScrollWheel", 0.1f);
        Engine.RunFrames(1);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.Equal(new[] { 6, 0 }, cells[30].teleportNumberArray);
        Assert.Equal("6", cells[30].inTelePorterNumber.text);
    }

    [Fact]
    public void ACakeNeedsFourCellsOnTheBoardThatAllHaveALayer()
    {
        var cells = OpenEditor();
        // The variant 2 of LayerItem sets layerIndex 3 on cell 49.
        Item("LayerItem").OnSelectedAnotherType(2);
        cells[49].UpdateCell();
        Assert.Equal(3, cells[49].layerIndex);
        Item("CakeItem").OnSelectedEmpty(0);

        cells[41].UpdateCell(); // 41, 40, 49, 50: 49 has no cell
        cells[9].UpdateCell();  // left column
        cells[76].UpdateCell(); // bottom row
        Assert.All(cells, c => Assert.Equal(0, c.blockIndex));

        // With nine cells to a row, the square anchored at 43 takes 42, 51 and 52. The anchor gets
        // 71, and 42, 51 and 52 get 74, 73 and 72.
        cells[43].UpdateCell();
        Assert.Equal(new[] { 71, 74, 73, 72 }, new[] { 43, 42, 51, 52 }.Select(i => cells[i].blockIndex));
        Assert.Same(LevelEditorSceneHandler.Instance.blockImages[74].sprite, cells[42].blockImage.sprite);
    }

    [Fact]
    public void ResetAllClearsEveryCell()
    {
        var cells = OpenEditor();
        var bomb = Item("MoveBombItem");
        // A bomb with one life, a layer with both teleport ends, and a cake give ResetAll each
        // kind of content to clear.
        bomb.PlusLife();
        bomb.OnSelectedAnotherType(0);
        cells[0].UpdateCell();
        foreach (var name in new[] { "LayerItem", "TeleportInItem", "TeleportOutItem" })
        {
            Item(name).OnSelectedEmpty(0);
            cells[1].UpdateCell();
        }
        Item("CakeItem").OnSelectedEmpty(0);
        cells[41].UpdateCell();

        foreach (var c in cells) c.ResetAll();

        Assert.All(cells, c =>
        {
            Assert.Equal(0, c.blockIndex + c.layerIndex + c.life + c.teleportNumberArray.Sum());
            Assert.False(c.isUseLife || c.isUseValue);
            Assert.False(c.blockImage.gameObject.activeSelf || c.layerImage.gameObject.activeSelf
                || c.telePorterIn.gameObject.activeSelf || c.telePorterOut.gameObject.activeSelf);
        });
    }
}
