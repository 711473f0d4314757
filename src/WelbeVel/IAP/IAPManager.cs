#region -------------- STANDARD NAMESPACES --------------
using System;
#endregion

#region -------------- UNITY NAMESPACES ----------------
using UnityEngine;
using UnityEngine.Events;
#endregion

#region -------------- PROJECTS NAMESPACES --------------
using WelbeVel.IAP.SpecialOffers;
using WelbeVel.IAP.Products;
#endregion

namespace WelbeVel.IAP
{
    /// <summary>
    /// Class that allows you to easily use In App Purchases.
    /// </summary>
    public class IAPManager : Singleton<IAPManager>
    {
        /// <summary>
        /// Raised by ProductPurchase, FailPurchaseProduct and InitializeFail respectively.
        /// </summary>
        public OnProductPurchaseEvent       OnPurchase  = new OnProductPurchaseEvent();
        public OnFailPurchaseProductEvent   OnFail      = new OnFailPurchaseProductEvent();
        public OnInitializeFailEvent        OnInitializeFail = new OnInitializeFailEvent();


        protected IAPInfo IAPInfo;
        protected bool dataLoaded = false;

		private string lastID;

        /// <summary>
        /// Falls back to an empty instance when the asset is missing, so the getter never returns
        /// null. Assigning null makes the next read load again.
        /// </summary>
        protected IAPInfo IAPProductsData
        {
            get
            {
                if (IAPInfo == null)
                {
                    IAPInfo = IAP.IAPInfo.LoadIAPInfo() ?? ScriptableObject.CreateInstance<IAPInfo>();
                }
                return IAPInfo;
            }
            set { IAPInfo = value; }
        }

        /// <summary>
        /// Return a singcle consumble iap product.
        /// </summary>
        /// <param name="id"> The product id.</param>
        /// <returns> Product data. </returns>
        public IAPProduct GetProduct(string id)
        {
            if (IAPProductsData == null)
            {
                return null;
            }

            return IAPProductsData.GetIAPProduct(id);
        }

        public IAPProduct[] GetProductGroup(string groupName)
        {
            if (IAPProductsData == null)
            {
                return null;
            }

            return IAPProductsData.GetProductGroup(groupName);
        }

        public IAPProduct[] GetAllProducts()
        {
            if (IAPProductsData == null)
            {
                return null;
            }

            return IAPProductsData.IAPProducts;
        }

        /// <summary>
        /// Return a single consumble iap product classified by type.
        /// </summary>
        /// <typeparam name="T"> The Type off product which should be loaded.</typeparam>
        /// <returns> Array off products from the given type. </returns>
        public T GetProduct<T>(string id)
            where T : IAPProduct
        {
            // Null when the ID is unknown. Throws InvalidCastException when the product exists but
            // is not a T.
            return (T) GetProduct(id);
        }

        /// <summary>
        /// Return a collection off all iap products classified by type.
        /// </summary>
        /// <typeparam name="T"> The Type off product which should be loaded (e.i. IAPPoducts).</typeparam>
        /// <returns> Array off products from the given type. </returns>
        public T[] GetIAPProducts<T>() where T : IAPProduct
        {
            if (IAPProductsData == null)
            {
                return null;
            }

            return IAPProductsData.GetIAPProducts<T>();
        }

        /// <summary>
        /// Return a collection of products.
        /// </summary>
        /// <returns> Array off products. </returns>
        public IAPProduct[] GetIAPProducts()
        {
            return IAPProductsData.IAPProducts;
        }

        /// <summary>
        /// Return a single special offer iap product.
        /// </summary>
        /// <param name="id"> The product id.</param>
        /// <returns> Product data. </returns>
        public SpecialOfferBase GetSpecialOffer(string id)
        {
            if (IAPProductsData == null)
            {
                return null;
            }

            return IAPProductsData.GetSpecialOffer(id);
        }
        
        public T GetSpecialOffer<T>(string id)
            where T : SpecialOfferBase
        {
            // Same cast rule as GetProduct<T>.
            return (T)GetSpecialOffer(id);
        }

        /// <summary>
        /// Return a collection off special offer iap products classified by type.
        /// </summary>
        /// <typeparam name="T"> The Type off special offer which should be loaded (e.i. IAPPoducts).</typeparam>
        /// <returns> Array off special offerss from the given type. </returns>
        public T[] GetSpecialOffers<T>() where T : SpecialOfferBase
        {
            if (IAPProductsData == null)
            {
                return null;
            }

            return IAPProductsData.GetSpecialOffers<T>();
        }

        /// <summary>
        /// Return a collection off all special offer iap products.
        /// </summary>
        /// <returns> Array off special offers. </returns>
        public SpecialOfferBase[] GetSpecialOffers()
        {
            if (IAPProductsData == null)
            {
                return null;
            }

            return IAPProductsData.SpecialOffers;
        }

        /// <summary>
        /// Call this function to begin the purchase process of a product.
        /// </summary>
        /// <param name="productId">ID of the product to purchase.</param>
        public void BuyProduct(string productId)
        {
            if (IAPProductsData.IAPProducts == null)
            {
                return;
            }

            // The first product with this ID wins. An unknown ID reaches OnFail with a null
            // product.
            int index = Array.FindIndex(IAPProductsData.IAPProducts, p => p.ID == productId);
            if (index < 0)
            {
                FailPurchaseProduct("ProcessPurchase: FAIL. Unrecognized product name: " + productId);
                return;
            }

            BuyProduct(index);
        }

        /// <summary>
        /// Call this function to begin the purchase process of a product.
        /// </summary>
        /// <param name="index">Index number of the product in the Products field in the IAPSettings Shop data.</param>
        public void BuyProduct(int index)
        {
            // Out-of-range indices fail through OnFail instead of throwing.
            if (IAPProductsData.IAPProducts == null || index < 0 || index >= IAPProductsData.IAPProducts.Length)
            {
                FailPurchaseProduct("ProcessPurchase: FAIL. Unrecognized product index: " + index);
                return;
            }

            BuyProduct(IAPProductsData.IAPProducts[index]);
        }

        public void BuyProduct(IAPProduct iapProduct)
        {
            ProductPurchase(iapProduct);
        }

        public void RestorePurchases()
        {
        }

        /// <summary>
        /// Singleton hook; passes the loaded info to every special offer.
        /// </summary>
        protected override void Ini()
        {
            if (IAPProductsData != null)
            {
                InitializeSpecialOffer();
            }
        }

        protected virtual void Start()
        {
        }

        /// <summary>
        /// Initialize special offer.
        /// </summary>
        protected virtual void InitializeSpecialOffer()
        {
            if (IAPProductsData.SpecialOffers == null)
            {
                return;
            }

            foreach (var iAPProduct in IAPProductsData.SpecialOffers)
            {
                if (iAPProduct == null)
                {
                    continue;
                }

                // IAPInfo is assigned before Initialize runs.
                iAPProduct.IAPInfo = IAPProductsData;
                iAPProduct.Initialize();
            }
        }

        protected virtual void InitializePurchasing()
        {
        }

        /// <summary>
        /// No store call is made here. The product's own hook runs and IsPurchased is stored before
        /// OnPurchase listeners fire, so they already see it purchased.
        /// </summary>
        protected virtual void ProductPurchase(IAPProduct product)
        {
            if (IAPProductsData.ShowDebugLogs)
                Debug.Log("-------- Purchasing product: " + product.GlobalPlatformId + " --------");

            product.OnProductPurchase();
            if (OnPurchase != null)
            {
                OnPurchase.Invoke(product);
            }

            lastID = product.ID;
        }

		/// <summary>
		/// When product is null, only OnFail listeners are told.
		/// </summary>
		protected virtual void FailPurchaseProduct(string errorMessage, IAPProduct product = null)
        {
            if (IAPProductsData.ShowDebugLogs)
            {
                if (product != null)
                {
                    Debug.Log("--- FailPurchaseProduct:" + errorMessage + " product: " + product.GlobalPlatformId + " --------");
                }
                else
                {
                    Debug.Log("--- FailPurchaseProduct:" + errorMessage + "--------");
                }
            }

            if (product != null)
            {
                product.OnFailPurchaseProductEvent(errorMessage);
            }

            if (OnFail != null)
            {
				OnFail.Invoke(errorMessage, product);
            }
        }

		public virtual void InitializeFail(string errorMessage)
        {
			// Only an exactly empty string selects the generic message; null is logged after
			// "FailureReason:".
			if (errorMessage != string.Empty) {
				Debug.Log ("Initialize failed. FailureReason:" + errorMessage);
			} else {
				Debug.Log ("In App Purchase initialize failed");
			}

			if (OnInitializeFail != null)
			{
				OnInitializeFail.Invoke(errorMessage);
			}
        }

        /// <summary>
        /// Ticks every non-null special offer once per frame.
        /// </summary>
        protected void Update()
        {
            if (IAPProductsData != null && IAPProductsData.SpecialOffers != null)
            {
                foreach (var iAPProduct in IAPProductsData.SpecialOffers)
                {
                    if (iAPProduct != null)
                    {
                        iAPProduct.Update();
                    }
                }
            }
        }
    }


    /// <summary>
    /// Pairs a store product id with the platform it belongs to.
    /// </summary>
    [Serializable]
    public class PlatformId
    {
        public string   Id;
        public Platform Platform;
    }

    /// <summary>
    /// Concrete subclasses so the events serialize and appear in the Inspector.
    /// </summary>
    [Serializable]
    public class OnProductPurchaseEvent : UnityEvent<IAPProduct>
    {
    }

    [Serializable]
    public class OnFailPurchaseProductEvent : UnityEvent<string, IAPProduct>
    {
    }

	[Serializable]
	public class OnInitializeFailEvent : UnityEvent<string>
	{
	}
}
