/*
 * Bundle purchase that grants both currencies and each listed special power amount. It then saves
 * the account and raises AccountChanged so listeners see the new totals.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.IAP.Products;

namespace BattleShip.IAP
{
    [System.Serializable]
    public class SpecialPowerItem
    {
        public SpecialType SpecialType;
        public int Amount;
    }

    public class StarterPackProduct : DefaultProduct
    {
        [Header("Amount")]
        public int HardCurrency;
        public int SoftCurrency;

        public SpecialPowerItem[] SpecialPowerItems;

        protected override void ProductPurchase()
        {
            Account.Instance.HardCurrency += HardCurrency;
            Account.Instance.SoftCurrency += SoftCurrency;

            foreach (var item in SpecialPowerItems)
            {
                // A type listed twice adds both amounts; for example, two Airstrike entries of 2
                // grant 4.
                Account.Instance.SpecialPowerAmounts[item.SpecialType] += item.Amount;
            }

            Account.Instance.Save();
            Account.Instance.AccountChanged();
        }
    }
}
