/*
 * Special-offer button tied to the garage menu's selected item. On each selection change it
 * retargets the product, shows a bonus label when the ship's reward multiplier exceeds 1, and
 * hides itself once the product is bought. It subscribes on enable, refreshes immediately, and
 * unsubscribes on disable. It also replaces the format of the offer timer text.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Garage;
using WelbeVel.IAP.SpecialOffers.UI;

public class IAPSpecialButton : IAPButtonSpecialOffer
{
    public GarageMenu GarageMenu;
    public GameObject RewardModifierObject;
    public Text RewardModifier;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (GarageMenu != null)
        {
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

            if (GarageMenu.CurrentItem.PlayerShipData.RewardMultiplier > 1f)
            {
                // A multiplier of 1.25 gives 0.25 * 100 = 25, shown as "+25% REWARDS".
                float rewardPercent = (GarageMenu.CurrentItem.PlayerShipData.RewardMultiplier - 1f) * 100f;
                RewardModifier.text = "+" + rewardPercent + "% REWARDS";
                RewardModifierObject.SetActive(true);
            }
            else
            {
                RewardModifierObject.SetActive(false);
            }
            

            if (GarageMenu.CurrentItem.PlayerShipData.SpecialBuyMessage)
            {
                // This runs after the bonus text, so a special message replaces it in the same
                // label. The label object keeps the visibility chosen above, so the message is
                // hidden whenever the multiplier is 1 or less.
                RewardModifier.text = GarageMenu.CurrentItem.PlayerShipData.SpecialMessage;
            }
            

            gameObject.SetActive(!IAPProduct.IsPurchased);
        }
    }

    protected override void SetTimeText(string time)
    {
        // Writes the localized prefix at size 14, followed by the remaining time in red, using
        // rich-text tags.
        if (TimerText != null)
            TimerText.text = "<size=14>" + I2.Loc.ScriptLocalization.Get("IAP Screen/Special Offer Timer Text") + "</size><color=red> " + time + "</color>"; ;
    }
}
