/*
 * A palette entry in the level editor that the user picks to paint cells with. Selecting it
 * through OnSelectedEmpty or OnSelectedAnotherType records the variant index, closes the variants
 * panel and stores the item in LEHelper.CurrentItem. LECell then reads its type, TypeIndex, flags,
 * life and teleporter settings from there. The life buttons and the teleporter number change that
 * shared state directly, so later painting picks them up.
 */
using UnityEngine;
using UnityEngine.UI;

public class LEItem : MonoBehaviour
{
    public enum TYPE
    {
        BLOCK,
        LAYER,
        TELEPORTER,
    }
    public LEItem.TYPE type;

    public bool isUseValue;

    public bool isUseLife;

    public int life;

    /// <summary>
    /// startIndex is the item's base and index the chosen variant; TypeIndex adds them.
    /// </summary>
    public int startIndex;
    public int index;

    public GameObject variants;
    public Image icon;
    public Image[] variantImages;
    public Text valueLabel;
    public Text lifeLabel;

    /// <summary>
    /// Cake items make LECell.UpdateCell fill a 2-by-2 group of cells instead of one.
    /// </summary>
    public bool isCake;



    public bool isTelePort;
    public CellContainerManager.TELEPORT_TYPE telePortType;
    /// <summary>
    /// Number given to the next teleporter painted; LECell advances it after each placement or
    /// wheel step.
    /// </summary>
    public int telePortNum;


    public int Life { get { return life; } protected set { life = value; } }

    public int Index
    {
        get
        {
            return index;
        }
    }

    /// <summary>
    /// The block or layer index a cell stores: startIndex 10 with variant index 2 gives 12.
    /// </summary>
    public int TypeIndex
    {
        get
        {
            return startIndex + index;
        }
    }



    public Toggle Switch
    {
        get
        {
            return GetComponent<Toggle>();
        }
    }

    /// <summary>
    /// The item's sprite is the Toggle's target graphic; LECell copies it into painted cells, and
    /// UpdateImage copies another image's sprite and colour onto it.
    /// </summary>
    public Image Icon
    {
        get
        {
            return Switch.targetGraphic as Image;
        }
    }

    private bool isMouseOver;

    private float pressedSec;

    // Update is called once per frame
    void Update()
    {
        TrackingLongPress();
    }

    public void PlusLife()
    {
        Life += 1;
        lifeLabel.text = string.Format("{0}", Life);
    }

    public void MinusLife()
    {
        // Life is clamped so it never drops below zero.
        Life -= 1;

        if (Life < 0)
        {
            Life = 0;
        }

        lifeLabel.text = string.Format("{0}", Life);
    }

    public void OnPointerEnter()
    {
        isMouseOver = true;
    }

    public void OnPointerExit()
    {
        isMouseOver = false;
    }

    public void OnSelectedEmpty(int _index)
    {
        index = _index;

        if (variants != null)
        {
            variants.SetActive(false);
        }

        LEHelper.CurrentItem = this;
    }

    public void SetVariantsActive(bool active)
    {
        variants.SetActive(active);
    }

    public void OnSelectedAnotherType(int _index)
    {
        index = _index;

        if (isUseValue)
        {
            // Shown one-based, so variant index 0 displays as 1.
            valueLabel.text = string.Format("{0}", index + 1);
        }

        if (isUseLife && lifeLabel != null)
        {
            lifeLabel.text = string.Format("{0}", Life);
        }

        if (variants != null)
        {
            variants.SetActive(false);
        }

        LEHelper.CurrentItem = this;
    }

    public void UpdateImage(Image img)
    {
        Icon.sprite = img.sprite;
        Icon.color = img.color;
    }

    public void SetTelePortNumber(int _telePortNum)
    {
        telePortNum = _telePortNum;
    }

    /// <summary>
    /// Holding the left button over the item for over half a second opens its variants. The timer
    /// resets on release or when the pointer leaves; once it fires it waits for that reset, so a
    /// long press opens them only once. A pressedSec of 0 means no press is being timed.
    /// </summary>
    private void TrackingLongPress()
    {
        if(Input.GetKey(KeyCode.Mouse0) && isMouseOver && pressedSec == 0)
        {
            pressedSec = Time.time;
        }

        if (Input.GetKey(KeyCode.Mouse0) && isMouseOver)
        {
            if (Time.time - pressedSec > 0.5f)
            {
                if (variants != null)
                {
                    variants.SetActive(true);
                }
                pressedSec = float.MaxValue;
            }
        }
        else
        {
            pressedSec = 0;
        }
    }

}
