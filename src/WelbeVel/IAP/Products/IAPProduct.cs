/*
 * Abstract ScriptableObject base for every product. The purchase state is stored in PlayerPrefs as
 * 1 or 0 under "IAPProduct_" plus the group, or plus the id when the group is empty. Products that
 * share a group therefore share one flag, and buying one marks all of them. OnProductPurchase runs
 * the subclass hook first and then sets the flag.
 */
using UnityEngine;
using WelbeVel.IAP.SpecialOffers;

namespace WelbeVel.IAP.Products
{
    [System.Serializable]
    public abstract class IAPProduct : ScriptableObject, IProduct
    {
        [Header ("Product")]
        [SerializeField] protected string ProductId;
        [SerializeField] protected string productGroup;

        [Header ("PlatformID")]
        public string GlobalPlatformId;
        public PlatformId[] platformIds;

        public string ID
        {
            get { return ProductId; }
            set { ProductId = value; }
        }

        public string ProductGroup
        {
            get { return productGroup; }
            set { productGroup = value; }
        }

        public virtual bool IsPurchased
        {
			get
			{
				// Only an exactly empty group falls back to the product id key.
				if (ProductGroup == string.Empty)
				{
					return PlayerPrefs.GetInt ("IAPProduct_" + ProductId, 0) == 1;
				}

				return PlayerPrefs.GetInt ("IAPProduct_" + ProductGroup, 0) == 1; 
			}
			set
			{
				if (ProductGroup == string.Empty)
				{
					PlayerPrefs.SetInt ("IAPProduct_" + ProductId, value == false ? 0 : 1);
				}
				else
				{
					PlayerPrefs.SetInt ("IAPProduct_" + ProductGroup, value == false ? 0 : 1); 
				}
			}
        }

        public void OnProductPurchase()
        {
            ProductPurchase();
            IsPurchased = true;
        }

        public void OnFailPurchaseProductEvent (string errorMessage)
        {
            FailPurchaseProductEvent(errorMessage);
        }

        public virtual void Initialize()
        {
        }

		protected virtual void FailPurchaseProductEvent(string errorMessage)
		{
		}

        protected abstract void ProductPurchase();
    }
}
