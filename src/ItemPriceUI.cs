/*
 * Shows the current garage item's price in a single chosen currency and refreshes it whenever
 * GarageMenu raises OnItemChanged.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;
using UnityEngine.UI;
using WelbeVel.Serialize;
using WelbeVel.Garage;

public class ItemPriceUI : MonoBehaviour
{
    public CurrencyType Currency;
    public Text CurrencyText;

    public GarageMenu GarageMenu;

    public void Start()
    {
        GarageMenu.OnItemChanged += OnItemChanged;
        // Called once here so the text is filled in before the first change event.
        OnItemChanged();
    }

    /// <summary>
    /// Gold shows the raw HardCurrency number, SoftCurrency is formatted through ConvertToMoney,
    /// and any other currency shows "0".
    /// </summary>
    protected string GetCurrency(PlayerShipData shipData)
    {
        switch (Currency)
        {
            case CurrencyType.Gold:
                return shipData.HardCurrency.ToString();
            case CurrencyType.SoftCurrency:
                return UtilityFunctions.ConvertToMoney(shipData.SoftCurrency);
            default:
                return "0";
        }
    }

    protected void OnItemChanged()
    {
        // If there is no text or no current item, the previous text stays.
        if (CurrencyText != null && GarageMenu.CurrentItem != null) {
            CurrencyText.text = GetCurrency(GarageMenu.CurrentItem.PlayerShipData);
        }
    }
}
