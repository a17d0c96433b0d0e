// Stand-ins for uGUI (UnityEngine.UI): Graphic, Image, Text, Selectable and Toggle, as plain
// components holding what is set on them. A Toggle's target graphic is the Image beside it.
namespace UnityEngine.UI
{
  public class UIBehaviour : MonoBehaviour { }

  public class Graphic : UIBehaviour
  {
    public virtual Color color { get; set; } = Color.white;
  }

  public class MaskableGraphic : Graphic { }

  public class Image : MaskableGraphic
  {
    public Sprite sprite { get; set; }
  }

  public class Text : MaskableGraphic
  {
    public virtual string text { get; set; } = "";
  }

  public class Selectable : UIBehaviour
  {
    Graphic graphic;

    public Graphic targetGraphic
    {
      get { return graphic ?? (graphic = GetComponent<Image>()); }
      set { graphic = value; }
    }
  }

  public class Toggle : Selectable
  {
    public bool isOn { get; set; }
  }
}
