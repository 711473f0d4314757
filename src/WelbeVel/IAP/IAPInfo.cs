using System;
using System.Collections.Generic;

using UnityEngine;

using WelbeVel.IAP.SpecialOffers;

namespace WelbeVel.IAP
{
    /// <summary>
    /// Asset holding product and special offer definitions, loaded from Resources at runtime.
    /// </summary>
    [Serializable]
    public class IAPInfo : ScriptableObject
    {
        /// <summary>
        /// SavePath plus FileName must match the path in LoadIAPInfo.
        /// Assets/Resources/WelbeVel/IAP.asset loads as "WelbeVel/IAP".
        /// </summary>
        public const string FileName  = "IAP";
        public const string SavePath  = "Assets/Resources/WelbeVel/";

        public bool ShowDebugLogs;
        public bool TestMode;

        public Products.IAPProduct[] IAPProducts = new Products.IAPProduct[]{};

        public SpecialOfferBase[]    SpecialOffers  = new SpecialOfferBase[]{};


        public static IAPInfo LoadIAPInfo()
        {
              // Null when the asset does not exist.
              return (IAPInfo) Resources.Load("WelbeVel/"+ FileName, typeof (IAPInfo));
        }

        /// <summary>
        /// Get a consumble iap product.
        /// </summary>
        /// <param name="id"> The product id.</param>
        /// <returns> Product data. </returns>
        public Products.IAPProduct GetIAPProduct(string id)
        {
            if (IAPProducts == null)
            {
                return null;
            }

            // First product whose ID matches; null when none does.
            return Array.Find(IAPProducts, a => a.ID == id);
        }

        public Products.IAPProduct[] GetProductGroup(string groupName)
        {
            if (IAPProducts == null)
            {
                return null;
            }

            // An empty array when nothing matches; null only when IAPProducts is null.
            return Array.FindAll(IAPProducts, a => a.ProductGroup == groupName);
        }

        /// <summary>
        /// Return a collection off all iap products classified by type.
        /// </summary>
        /// <typeparam name="T"> The Type off product which should be loaded (e.i. IAPPoducts).</typeparam>
        /// <returns> Array off products from the given type. </returns>
        public T[] GetIAPProducts<T>()
            where T : Products.IAPProduct
        {
            if (IAPProducts == null)
            {
                return null;
            }

            List<T> data = new List<T>();
            foreach (Products.IAPProduct item in IAPProducts)
            {
                // Exact type match: subclasses are excluded. GetIAPProducts<DefaultProduct>()
                // skips NoAdsProduct and SpecialOfferProduct.
                if (item.GetType() == typeof(T))
                {
                    data.Add((T)item);
                }
            }

            return data.ToArray();
        }

        /// <summary>
        /// Get a special offer iap product.
        /// </summary>
        /// <param name="id"> The product id.</param>
        /// <returns> Product data. </returns>
        public SpecialOfferBase GetSpecialOffer(string id)
        {
            if (SpecialOffers == null)
            {
                return null;
            }

            return Array.Find(SpecialOffers, a => a.ID == id);
        }

        /// <summary>
        /// Return a collection off special offer products classified by type.
        /// </summary>
        /// <typeparam name="T"> The Type off product which should be loaded (e.i. IAPPoducts).</typeparam>
        /// <returns> Array off products from the given type. </returns>
        public T[] GetSpecialOffers<T>()
            where T : SpecialOfferBase
        {
            if (SpecialOffers == null)
            {
                return null;
            }

            List<T> data = new List<T>();
            foreach (SpecialOfferBase item in SpecialOffers)
            {
                // Exact type match, as in GetIAPProducts.
                if (item.GetType() == typeof(T))
                {
                    data.Add((T)item);
                }
            }

            return data.ToArray();
        }
    }
}
