/*
 * Purchase handler that adds Amount to hard currency and keeps a running total of currency bought
 * this way in secure prefs.
 */
using UnityEngine;
using System.Collections.Generic;
using WelbeVel;
using WelbeVel.Audio;
using WelbeVel.IAP.Products;
using WelbeVel.Utility;
using WelbeVel.MiniGames.Treasury;

namespace BattleShip.IAP
{
    public class IAPCurrencyProduct : DefaultProduct
    {
        [Header("SpecialOffer")]
        public string DiscountUIText = string.Empty;

        [Header("Money")]
        public int Amount;

        public TreasuryItemsData TreasuryItemsData;

        private TreasureInfoSaveData curInfo;
        private List<TreasureItem> curRewards;

        public int FreeChestIndex = -1;

        protected override void ProductPurchase()
        {
            Account.Instance.HardCurrency += Amount;
            // Keeps a running total under "PurchasedIAPCurrency", starting from 0 when the key is
            // absent. A prior 500 plus an Amount of 100 stores 600.
            SecurePlayerPrefs.SetInt("PurchasedIAPCurrency", SecurePlayerPrefs.GetInt("PurchasedIAPCurrency", 0) + Amount);
        }
    }
}
