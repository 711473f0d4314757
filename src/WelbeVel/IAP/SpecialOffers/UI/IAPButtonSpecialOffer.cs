/*
 * A purchase button for a regular product that temporarily shows a special offer's product. The
 * swap happens when a running offer in the same ProductGroup announces itself. When that offer
 * ends, or a purchase completes, it restores the default product. It listens to every special
 * offer while the product is buyable and enabled, and stops listening on disable, destroy or a
 * false button state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.IAP.SpecialOffers.UI
{
	public class IAPButtonSpecialOffer : IAP.UI.IAPButtonDefault
	{
		/// <summary>
		/// The offer whose product is currently shown, or null while the default product is
		/// displayed.
		/// </summary>
		protected SpecialOfferBase currentSpecialOffer;
		protected IAP.Products.DefaultProduct defaultProduct;
		[Header("Special Offer Information")]
		public bool ShowDefaultOffer;
		[Space(5)]
		public Text TimerText;
		public GameObject TimerObject;
		[Space(5)]
		public Text DefaultPrice;
		public GameObject DefaultPriceGameObject;
		public Text DiscountText;
		public GameObject DiscountGameObject;

		protected DateTime OfferEndTime = default(DateTime);

		public override void SetProduct(string id)
		{
			// Detaches from offers and the purchase listener for the old product before switching.
			if(IAPProduct != null)
				SetButtonState(false);

			ProductId = id;

			if(id == string.Empty)
				return;

			IAPProduct = IAP.Singleton<IAP.IAPManager>.Instance.GetProduct(id);
			// The cast throws if the product is not a DefaultProduct; a null product stays null.
			defaultProduct = (IAP.Products.DefaultProduct)IAPProduct;

			SetSpecialOfferInformation(false);

			if(IAPProduct != null)
			{
				SetButtonInfo();
				// Listening to offers only starts when the product is unpurchased, through
				// SetButtonState(true).
				SetButtonState(!IAPProduct.IsPurchased && IAPProduct != null);
			}
		}

		public override void SetProduct(IAP.Products.IAPProduct product)
		{
			if(IAPProduct != null)
				SetButtonState(false);

			ProductId = product.ID;
			IAPProduct = product;
			defaultProduct = (IAP.Products.DefaultProduct)IAPProduct;

			SetSpecialOfferInformation(false);

			if(IAPProduct != null)
			{
				SetButtonInfo();
				SetButtonState(!IAPProduct.IsPurchased && IAPProduct != null);
			}
		}
		#region Special Offer Information
		protected override void SetButtonInfo()
		{
			base.SetButtonInfo();
		}

		protected virtual void OnSpecialOffer(SpecialOfferBase specialOffer, bool isSpecialOffer)
		{
			var product = specialOffer.GetProduct();
			//This the same offer and it not been updated lets hide.
			if(currentSpecialOffer != null && currentSpecialOffer == specialOffer)
			{
				//Special Offer has end lets change the information.
				if(product == null || isSpecialOffer == false)
				{

					SetSpecialOfferInformation(false);

					IAPProduct = defaultProduct;
					SetButtonInfo();
					
					currentSpecialOffer = null;
					return;
				}
			}
			//Button has for diffrent product group.
			//or it is not a special offer or it is not purchased.
			if(product == null || defaultProduct == null ||
				product.ProductGroup == string.Empty)
				return;

			if(product.ProductGroup == defaultProduct.ProductGroup && isSpecialOffer)
			{
				IAPProduct = product;
				// Set before SetSpecialOfferInformation(true), which reads the product from
				// currentSpecialOffer.
				currentSpecialOffer = specialOffer;
				//set timer
				SetSpecialOfferInformation(true);
				//set new offer information

				currentSpecialOffer = specialOffer;
			}
		}

		/// <summary>
		/// Toggles the discount, timer and old-price objects, then shows the sprite of either the
		/// default product or the current offer's product. Calling with true requires
		/// currentSpecialOffer to be set.
		/// </summary>
		protected virtual void SetSpecialOfferInformation(bool isSpecialOffer)
		{
			if(DiscountGameObject != null)
				DiscountGameObject.SetActive(isSpecialOffer);
			if(TimerObject != null)
				TimerObject.SetActive(isSpecialOffer);
			if(DefaultPriceGameObject != null)
				DefaultPriceGameObject.SetActive(isSpecialOffer);

			var product = isSpecialOffer == false ? defaultProduct : currentSpecialOffer.GetProduct();
			var iapProduct = (IAP.Products.DefaultProduct)product;

			if(isSpecialOffer)
			{
				if(currentSpecialOffer != null)
					OfferEndTime = ((DailyOffer)currentSpecialOffer).GetEndTime();

				if(iapProduct != null)
				{
					button.Interactable = !product.IsPurchased;

					if(Image != null && iapProduct.Sprite != null)
					{
						Image.sprite = iapProduct.Sprite;
					}
				}

				var sp = product as ISpecialOffer;

				if(sp != null && DiscountText != null)
				{
					DiscountText.text = sp.Discount;
				}
			}
			else
			{
				if(iapProduct != null && Image != null && iapProduct.Sprite != null)
				{
					Image.sprite = iapProduct.Sprite;
				}
			}
		}

		public override void ProductPurchase()
		{
			base.ProductPurchase();

			// After any purchase, the button shows the default product's visuals again.
			SetSpecialOfferInformation(false);
		}
		#endregion

		public override void SetButtonState(bool value)
		{
			switch(ProductPurchaseState)
			{
				case IAP.UI.IAPButton.ButtonState.DisableObject:
                    gameObject.SetActive(value);
				
					break;
				case IAP.UI.IAPButton.ButtonState.DisableInteractable:
					button.Interactable = value;
					break;
				default:
					break;
			}

			// Subscribes to all special offers and immediately applies each one's current state so
			// an offer already running shows at once; each listener is removed before it is added,
			// so repeated calls keep one.
			if(value)
			{
				foreach(var specialOffer in (Singleton<IAPManager>.Instance as IAPManager).GetSpecialOffers())
				{
					specialOffer.OnNewOffer -= OnSpecialOffer;
					specialOffer.OnNewOffer += OnSpecialOffer;
					OnSpecialOffer(specialOffer, specialOffer.IsSpecialOffer);
				}

				Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnProductPurchase);
				Singleton<IAPManager>.Instance.OnPurchase.AddListener(OnProductPurchase);
			}
			else
			{
				foreach(var specialOffer in (Singleton<IAPManager>.Instance as IAPManager).GetSpecialOffers())
				{
					specialOffer.OnNewOffer -= OnSpecialOffer;
				}

				Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnProductPurchase);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			if(DiscountGameObject != null)
				DiscountGameObject.SetActive(false);

			// A purchased default product gets no offer listeners here; it keeps its default
			// display.
			if(defaultProduct != null && defaultProduct.IsPurchased)
			{
				SetSpecialOfferInformation(false);
			}
			else
			{
				var specialOffers = (Singleton<IAPManager>.Instance as IAPManager).GetSpecialOffers();

				if(specialOffers != null)
					foreach(var specialOffer in specialOffers)
					{
						specialOffer.OnNewOffer -= OnSpecialOffer;
						specialOffer.OnNewOffer += OnSpecialOffer;
						OnSpecialOffer(specialOffer, specialOffer.IsSpecialOffer);
					}
			}

			
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			var specialOffers = (Singleton<IAPManager>.Instance as IAPManager).GetSpecialOffers();

			if(specialOffers != null)
				foreach(var specialOffer in specialOffers)
				{
					specialOffer.OnNewOffer -= OnSpecialOffer;
				}
		}

		protected void Update()
		{
			// The timer runs only while an offer is shown, and it shows the hours component alone.
			if(TimerText != null && currentSpecialOffer != null)
			{
				var cdt = OfferEndTime.Subtract(DateTime.Now);

				if(cdt.Ticks < 0)
					cdt = default(TimeSpan);

				SetTimeText(string.Format("{0:D2}:{1:D2}:{2:D2}", cdt.Hours, cdt.Minutes, cdt.Seconds));
			}
		}

		/// <summary>
		/// Virtual so subclasses can format or route the timer text differently.
		/// </summary>
		protected virtual void SetTimeText(string time)
		{
			if(TimerText != null)
			{
				TimerText.text = time;
			}
		}
		public override void OnDestroy()
		{
			base.OnDestroy();

			var specialOffers = (Singleton<IAPManager>.Instance as IAPManager).GetSpecialOffers();

			if(specialOffers != null)
				foreach(var specialOffer in specialOffers)
				{
					specialOffer.OnNewOffer -= OnSpecialOffer;
				}
		}
	}
}
