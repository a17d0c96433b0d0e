// Stand-in for 2D Toolkit's tk2dTextMesh, and the maker's tk2dTextWrap<T> that binds a value to one.
// The mesh holds its text; Commit() makes the set text the one shown.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
  public string text { get; set; } = "";
  public Color color { get; set; } = Color.white;
  public Vector3 scale { get; set; } = Vector3.one;
  /// <summary>What the screen shows: the text as of the last Commit().</summary>
  public string shownText { get; private set; } = "";

  public void Commit() { shownText = text; }
}

/// <summary>A value shown in a text mesh: setting Value writes it there.</summary>
public class tk2dTextWrap<T>
{
  readonly tk2dTextMesh textMesh;
  T value;

  public tk2dTextWrap(tk2dTextMesh textMesh, T value)
  {
    this.textMesh = textMesh;
    Value = value;
  }

  public T Value
  {
    get { return value; }
    set
    {
      this.value = value;
      textMesh.text = value.ToString();
      textMesh.Commit();
    }
  }
}
