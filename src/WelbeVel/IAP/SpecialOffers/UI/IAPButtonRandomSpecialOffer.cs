/*
 * A special-offer button that, on each enable, shows a randomly chosen offer whose current product
 * is unpurchased. When more than one offer qualifies, it avoids the index it picked last time. If
 * none qualify, it keeps the offer it held before, or hides the offer object when it held none.
 */
using System.Collections.Generic;
using UnityEngine;


namespace WelbeVel.IAP.SpecialOffers.UI
{
	[IAP.UI.IAPProductMenu(typeof(SpecialOfferBase), true)]
	public class IAPButtonRandomSpecialOffer : IAPButtonCurrentSpecialOffer
	{

		/// <summary>
		/// Starts at 0, so with two or more offers even the first pick skips index 0.
		/// </summary>
		int lastOffer;

		protected override void Awake()
		{
			base.Awake();
		}

		protected override void SetSpecialOffer()
		{
			List<SpecialOfferBase> activeOffers = new List<SpecialOfferBase>();

			var	specialOffers = (Singleton<IAPManager>.Instance as IAPManager).GetSpecialOffers();

			foreach(var specialOffer in specialOffers)
			{
				if(specialOffer == null)
					continue;

				var product = specialOffer.GetProduct();

				if(product == null)
					continue;

				//We found a special offer and it is available lets add to our list of special offer.
				if(!product.IsPurchased)
				{
					activeOffers.Add(specialOffer);
				}

			}

			if(activeOffers.Count > 0)
			{
				
				int offer = UnityEngine.Random.Range(0, activeOffers.Count);
				if(activeOffers.Count > 1)
				{
					// Redraws until the index differs from the last pick; this ends because at
					// least two indices exist.
					while(offer == lastOffer)
					{
						offer = UnityEngine.Random.Range(0, activeOffers.Count);
					}
					lastOffer = offer;
				}
				specialOfferBase = activeOffers[offer];

			}

			//Set only is the Button is count down product
			if(specialOfferBase != null)
			{
				specialOfferBase.OnNewOffer += SetButtonInformation;
				SetButtonInformation(specialOfferBase, specialOfferBase.IsSpecialOffer);
			}
			else
			{
				SpecialOfferGameObject.SetActive(false);
			}
		}


		protected override void OnDisable()
		{
			base.OnDisable();

			if(specialOfferBase != null)
				specialOfferBase.OnNewOffer -= SetButtonInformation;
		}
	}
}
