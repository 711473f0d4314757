/*
 * A UI entry for one skin that shows its price, icon and currency sprite, and switches which
 * action button is visible. Every setter skips its target when that reference is unassigned, so an
 * empty field is left alone rather than dereferenced.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

public class SkinItem : MonoBehaviour
{
    public Text PriceText;
    public Image SkinImage;
    public Image CurrencyIcon;

    [Space]
    public UIButton EquipButton;
    public UIButton PreviewButton;
    public UIButton SelectedButton;
    public UIButton SkinImageButton;

    [Space]
    public BoolEvent Equipped;
    public BoolEvent Selected;
    public BoolEvent Unlocked;

    /// <summary>
    /// Names the single action button that SetState leaves visible.
    /// </summary>
    public enum ButtonLocked
    { 
        Preview,
        Equip,
        Selected,

    }

    public void SetIcon(Sprite icon)
    {
        if(SkinImage != null)
        {
            SkinImage.sprite = icon;
        }
    }

    /// <summary>
    /// Shows only the one of the Equip, Preview and Selected buttons that matches lockedType and
    /// hides the other two; SkinImageButton is not touched.
    /// </summary>
    public void SetState(ButtonLocked lockedType)
    {
        if(EquipButton != null)
        {
            EquipButton.gameObject.SetActive(lockedType == ButtonLocked.Equip);
        }

        if(PreviewButton != null)
        {
            PreviewButton.gameObject.SetActive(lockedType == ButtonLocked.Preview);
        }

        if(SelectedButton != null)
        {
            SelectedButton.gameObject.SetActive(lockedType == ButtonLocked.Selected);
        }
    }

    public void SetPrice(int value)
    {
        if(PriceText != null)
        {
            PriceText.text = value.ToString();
        }
    }

    public void SetCurrencyIcon(Sprite sprite)
    {
        if (CurrencyIcon != null)
        {
            CurrencyIcon.sprite = sprite;
        }
    }
  
}
