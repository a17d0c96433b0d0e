using UnityEngine;

/// <summary>
/// The paint item's colour choice ("PaintPopup"), opened at the tapped block's screen point. It
/// closes with the chosen colour (an int, 1 to 5) as its result, or 0 to cancel.
/// </summary>
public class PaintPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    Camera cam;

    /// <summary>The colour buttons, shown beside the block.</summary>
    public Transform palette;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        Vector3 position = cam.ScreenPointToRay((Vector3)param).origin;
        position.z = palette.position.z;
        palette.position = position;
    }

    public void OnLeavePopup()
    {
    }

    private void OnClickColor(int color)
    {
        BMSoundHelper.Play("button_click");
        Scene.ClosePopup("PaintPopup", color);
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("button_click");
        Scene.ClosePopup("PaintPopup", 0);
    }

    private void OnEscape()
    {
        OnClickClose();
    }
}
