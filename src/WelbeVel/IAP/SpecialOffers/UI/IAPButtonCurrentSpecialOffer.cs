/*
 * A purchase button bound to one special offer, looked up by the button's ProductId. When enabled,
 * it subscribes to the offer's OnNewOffer event and applies the current state at once. It
 * unsubscribes again on disable and destroy. Each event refreshes the product, the discount text
 * and the end time. Update then redraws the remaining time every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.IAP.SpecialOffers.UI
{
	[IAP.UI.IAPProductMenu(typeof(SpecialOfferBase), true)]
	public class IAPButtonCurrentSpecialOffer : IAP.UI.IAPButtonDefault
	{
		#region Fields

		public SpecialOfferBase specialOfferBase { get; protected set; }

		[Header("Special Offer Information")]
		public bool ShowDefaultOffer;
		public Text OldPriceText;
		public GameObject OldPriceObject;
		[Space(5)]
		public Text TimerText;
		public GameObject TimerObject;
		[Space(5)]
		public Text DiscountText;
		public GameObject DiscountGameObject;
		public GameObject SpecialOfferGameObject;

		/// <summary>
		/// default(DateTime) makes the timer show 00:00:00 until an offer end time is read.
		/// </summary>
		protected DateTime OfferEndTime = default(DateTime);
		#endregion

		#region Overrided Methods
		protected override void OnEnable()
		{
			base.OnEnable();

			SetSpecialOffer();
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			if(specialOfferBase != null)
				specialOfferBase.OnNewOffer -= SetButtonInformation;
		}

		#endregion

		#region Special Offer Information
		/// <summary>
		/// Set special offer information
		/// </summary>
		protected virtual void SetSpecialOffer()
		{
			// The lookup runs only while no offer is held, so a subclass that assigns
			// specialOfferBase itself keeps its choice.
			if(specialOfferBase == null)
				specialOfferBase = (Singleton<IAPManager>.Instance as IAPManager).GetSpecialOffer(ProductId);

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

		protected virtual void SetButtonInformation(SpecialOfferBase specialOffer, bool isSpecialOffer)
		{
			// The product is re-read on every event because the offer may switch products or fall
			// back to its default.
			IAPProduct = specialOffer.GetProduct();

			// With ShowDefaultOffer, the button stays usable outside offers and only the discount,
			// timer and old-price parts follow the offer state.
			if(ShowDefaultOffer)
			{
				if(DiscountGameObject != null)
					DiscountGameObject.SetActive(isSpecialOffer);
				if(TimerObject != null)
					TimerObject.SetActive(isSpecialOffer);
				if(OldPriceObject != null)
					OldPriceObject.SetActive(isSpecialOffer);
			}
			else
			{
				if(DiscountGameObject != null)
					DiscountGameObject.SetActive(true);
				if(TimerObject != null)
					TimerObject.SetActive(true);

				// Without ShowDefaultOffer, the button is purchasable only during an offer whose
				// product is still unpurchased.
				SetButtonState(isSpecialOffer && IAPProduct != null && !IAPProduct.IsPurchased);

				if(!isSpecialOffer)
					return;
			}
			if(IAPProduct == null)
			{
				SpecialOfferGameObject.SetActive(false);
				return;
			}

			var product = (IAP.Products.DefaultProduct)IAPProduct;

			if(product == null)
				return;

			// specialOffer must be a DailyOffer here; the cast throws otherwise.
			OfferEndTime = ((DailyOffer)specialOffer).GetEndTime();

			var sp = IAPProduct as ISpecialOffer;

			if(DiscountText != null && sp != null)
			{
				DiscountText.text = sp.Discount;
			}
		}

		protected void Update()
		{
			if(TimerText != null)
			{
				var cdt = OfferEndTime.Subtract(DateTime.Now);

				if(cdt.Ticks < 0)
					cdt = default(TimeSpan);

				// Uses only the hours component of the span, so whole days are not shown: 1 day 2
				// h displays as 02:00:00.
				TimerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", cdt.Hours, cdt.Minutes, cdt.Seconds);
			}
		}
		#endregion
		/// <summary>
		/// Returns the DefaultProduct with the highest Price in the group. The first one wins ties,
		/// and null comes back when none has a price above 0.
		/// </summary>
		protected IAP.Products.DefaultProduct GetMostExpensiveIAP(string groupName)
		{
			var products = (Singleton<IAPManager>.Instance as IAPManager).GetProductGroup(groupName);

			IAP.Products.DefaultProduct mostExpensiveproduct = null;
			var mostExpensivePrice = 0.0f;

			foreach(var _product in products)
			{
				var product = _product as IAP.Products.DefaultProduct;

				if(product == null)
					continue;

				if(product.Price > mostExpensivePrice)
				{
					mostExpensivePrice = product.Price;
					mostExpensiveproduct = product;
				}
			}

			return mostExpensiveproduct;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			if(specialOfferBase != null)
				specialOfferBase.OnNewOffer -= SetButtonInformation;
		}

		public override void SetButtonState(bool value)
		{
			switch(ProductPurchaseState)
			{
				// DisableObject also hides the offer visuals along with making the button
				// non-interactable.
				case IAP.UI.IAPButton.ButtonState.DisableObject:
					button.Interactable = value;

					if(SpecialOfferGameObject != null)
						SpecialOfferGameObject.SetActive(value);

					if(SpecialOfferGameObject == null)
						Debug.LogWarning("Special Offer GameObject is NULL");

					break;
				case IAP.UI.IAPButton.ButtonState.DisableInteractable:
					button.Interactable = value;
					break;
				default:
					break;
			}
			// Keeps one purchase listener only while the offer can be bought: the previous one is
			// removed first, so repeated calls do not stack it.
			Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnProductPurchase);
			if(value)
				Singleton<IAPManager>.Instance.OnPurchase.AddListener(OnProductPurchase);
		}
		
	}
}
