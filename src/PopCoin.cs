using UnityEngine;

/// <summary>
/// The floating "+N" coin reward on the result screen, pooled as "PopCoin": a sign, the amount and
/// a coin icon.
/// </summary>
public class PopCoin : BMRecycler
{
    private Vector3 coinPosition;

    void Awake()
    {
        coinPosition = transform.Find("Coin").localPosition;
    }

    public void SetText(int value)
    {
        tk2dTextMesh sign = transform.Find("Sign").GetComponent<tk2dTextMesh>();
        tk2dTextMesh text = transform.Find("Text").GetComponent<tk2dTextMesh>();
        sign.text = value < 0 ? "-" : "+";
        sign.Commit();
        text.text = Mathf.Abs(value).ToString();
        text.Commit();
        transform.Find("Coin").gameObject.SetActive(true);
    }

    /// <summary>
    /// Handed out again, the coin looks as new: the result screen's flight grows it, moves its icon
    /// and fades its text.
    /// </summary>
    public override void Reset()
    {
        transform.localScale = Vector3.one;
        transform.Find("Coin").localPosition = coinPosition;
        transform.Find("Sign").GetComponent<tk2dTextMesh>().color = Color.white;
        transform.Find("Text").GetComponent<tk2dTextMesh>().color = Color.white;
    }
}
