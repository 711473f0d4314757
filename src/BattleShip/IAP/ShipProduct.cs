/*
 * Ship purchase that stores default stats, marked unlocked, as XML under ShipName + "_Stats", then
 * saves prefs. If a "Shop" garage menu instance exists, it marks the matching ship as purchased
 * and refreshes it. The offer's discount text is fixed.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers;
using WelbeVel.Garage;
using WelbeVel.Serialize;
using DG.Tweening;

namespace BattleShip.IAP
{
    public class ShipProduct : DefaultProduct, ISpecialOffer
    {
        [Header("Ship")]
        public string ShipName;

        protected override void ProductPurchase()
        {
            ShipStats stats = CharacterShip.CreateDefaultShipsStats(true);
            stats.Unlocked = true;

            SecurePlayerPrefs.SetString(ShipName + "_Stats", SerializeToString.XmlSerializeToString(stats));
            ZPlayerPrefs.Save();

            // The cast yields null when no "Shop" instance exists, and then the menu update is
            // skipped.
            GarageMenu menu = (GarageMenu)ItemSelect<GaragePlayer>.GetInstance("Shop");
            if (menu != null)
            {
                // Ships are matched by ShipID. No match gives -1, and the menu is left unchanged.
                int index = menu.Items.FindIndex(x => (x.ShipID == ShipName));
                if (index != -1)
                {
                    menu.ItemPurchased(index);
                    menu.Items[index].ShipStatsChanged();
                }
            }
        }

        public string Discount
        {
            get
            {
                return "50%";
            }
        }
    }
}
