/*
 * Purchase handler that adds Amount to the account's hard currency.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;
using WelbeVel.IAP.Products;
using WelbeVel.Utility;

namespace BattleShip.IAP
{
    public class HardCurrencyProduct : DefaultProduct
    {
        [Header("Money")]
        public int Amount;

        protected override void ProductPurchase()
        {
            Account.Instance.HardCurrency += Amount;
        }
    }
}
