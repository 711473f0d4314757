/*
 * DefaultProduct that also carries a serialized discount string and is typed as ISpecialOffer.
 */
using UnityEngine;

using WelbeVel.IAP.SpecialOffers;

namespace WelbeVel.IAP.Products
{
    public class SpecialOfferProduct : DefaultProduct, ISpecialOffer
    {
        [SerializeField] [Header ("Special Offer Info")]
        protected string discount;

        public string Discount
        {
            get { return discount; }
            set { discount = value; }
        }
    }
}
