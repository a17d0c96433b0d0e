using UnityEngine;

/// <summary>
/// The floating "+N" coin reward on the result screen, pooled as "PopCoin": a sign, the amount and
/// a coin icon.
/// </summary>
public class PopCoin : BMRecycler
{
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
}
