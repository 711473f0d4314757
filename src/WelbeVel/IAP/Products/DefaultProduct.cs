/*
 * Product asset that adds display data and localization toggles to IAPProduct. Its purchase hook
 * is empty, so buying one only sets the stored purchase flag.
 */
using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.IAP.Products
{
    public class DefaultProduct : IAPProduct
    {
        [Header("Product Info")]
        public bool ShowUI;

        public string Titel;
        public float Price;
        public Sprite Sprite;
        [TextArea(5, 5)]
        public string Description;

        [SerializeField] protected LocalizationSettings localisationSettings = new LocalizationSettings();

        public LocalizationSettings LocalisationSettings
        {
            get { return localisationSettings; }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Empty; OnProductPurchase still marks the product as purchased.
        /// </summary>
        protected override void ProductPurchase()
        {
        }
    }
}
