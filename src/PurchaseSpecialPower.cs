/*
 * Shop button for special powers. A click asks the account to charge Price in the chosen currency,
 * and only if that succeeds does it add PowerUpAmount to that power's stock, then raise the
 * account-changed notice and save.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using WelbeVel.Utility;

[RequireComponent(typeof(UIButton))]
public class PurchaseSpecialPower : MonoBehaviour
{
    public SpecialType SpecialType;
    public int PowerUpAmount = 1;
    public CurrencyType currencyType = CurrencyType.SoftCurrency;
    public int Price;
    public Text PriceText;

    protected UIButton UIButton;

    protected void Awake()
    {
        UIButton = GetComponent<UIButton>();
        UIButton.onClick.AddListener(OnClick);

        if(PriceText != null)
        {
            // The label is set once in Awake, so later changes to Price are not shown.
            PriceText.text = UtilityFunctions.ConvertToMoney(Price);
        }
    }

    protected void OnClick()
    {
        if (Account.Instance.PurchaseItem(Price, currencyType))
        {
            // This indexer assumes SpecialPowerAmounts already holds an entry for SpecialType.
            Account.Instance.SpecialPowerAmounts[SpecialType] += PowerUpAmount;
            Account.Instance.AccountChanged();
            Account.Instance.Save();
        }
    }
}
