/*
 * Purchase button that follows the garage menu's selected item. It points itself at that item's
 * store product and hides once the product is owned.
 */
using UnityEngine;
using WelbeVel.IAP.UI;
using WelbeVel.Garage;

public class IAPShopButton : IAPButtonDefault
{
    public GarageMenu GarageMenu;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (GarageMenu != null)
        {
            // Subscribed only while enabled and refreshed immediately, so the button matches the
            // current selection as soon as it appears.
            GarageMenu.OnItemChanged += OnItemChanged;
            OnItemChanged();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
        }
    }

    protected void OnItemChanged()
    {
        if (GarageMenu.CurrentItem != null)
        {
            SetProduct(GarageMenu.CurrentItem.PlayerShipData.IAPId);
            // Deactivating the object triggers OnDisable, which unsubscribes, so the button stays
            // hidden until something re-enables it.
            gameObject.SetActive(!IAPProduct.IsPurchased);
        }
    }
}
