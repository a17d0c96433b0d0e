/*
 * Drives one item slot in the UI. Activate shows an unpressed toggle at normal scale and hides the
 * lock, and DeActivate does the reverse. RefreshItemCount shows a buy sprite when the wallet holds
 * none of invenId, and otherwise shows the count.
 */
using UnityEngine;
using PriveLio;

public class RNItemInfo : MonoBehaviour {

#region Extensions
    public RNBoardControl.ITEM_MODE itemMode;

    public tk2dUIToggleButton itemToggleButton;
    public tk2dTextMesh itemCount;
    public GameObject buySprite;

    public GameObject lockSprite;
    public bool isActive = false;

	public int count;
	public string desc;
	public string invenId;
	public string name;
	public int price;
	public string spriteName;

    #endregion

    #region Extended Functions

    public void Activate()
    {
        isActive = true;
        itemToggleButton.gameObject.SetActive(true);
		// Turned off each time, so a reactivated slot starts unselected.
		itemToggleButton.IsOn = false;
        lockSprite.SetActive(false);
        itemToggleButton.transform.localScale = Vector3.one;
    }

    public void DeActivate()
    {
        isActive = false;        
        itemToggleButton.gameObject.SetActive(false);
        lockSprite.SetActive(true);
    }

    public void RefreshItemCount()
    {
        // This local shadows the count field, which stays unchanged.
        var count = Wallet.GetItemCount(invenId);

        if (count == 0)
        {
            buySprite.SetActive(true);
            itemCount.gameObject.SetActive(false);
        }
        else
        {
            buySprite.SetActive(false);
            itemCount.gameObject.SetActive(true);
            itemCount.text = string.Format("{0}", count);
        }
    }
    #endregion

}
