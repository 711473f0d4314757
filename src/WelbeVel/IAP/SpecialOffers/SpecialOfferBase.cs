/*
 * Base asset for special offers. It holds the id used in save keys and the IAPInfo used to look up
 * products. It also wraps a protected event, so subclasses raise it through CallNewOfferEvent
 * while outside code can only subscribe. Subclasses supply IsSpecialOffer, Initialize and
 * GetProduct, and may override the per-frame Update.
 */
using System;
using UnityEngine;

namespace WelbeVel.IAP.SpecialOffers
{
	public abstract class SpecialOfferBase : ScriptableObject, IProduct
	{
		public delegate void OfferEventHandler(SpecialOfferBase specialOffer, bool isSpecialOffer);

		[UnityEngine.SerializeField]
		protected string id;

		[NonSerialized]
		public IAPInfo IAPInfo;

		public string ID { get { return id; } set { id = value; } }

		public abstract bool IsSpecialOffer { get; protected set; }
		protected event OfferEventHandler onNewOffer;
		public event OfferEventHandler OnNewOffer
		{
			add { onNewOffer += value; }
			remove { onNewOffer -= value; }
		}

		public abstract void Initialize();

		/// <summary>
		/// True when the list is null or empty, or when every listed product is missing or
		/// purchased; a single buyable product makes it false.
		/// </summary>
		protected bool IsProductDisabled(System.Collections.Generic.List<string> ProductIds)
		{
			if(ProductIds == null)
				return true;

			var result = true;

			foreach(var id in ProductIds)
			{
				if(!IsProductDisabled(id))
					if(result)
						result = false;
			}

			return result;
		}

		protected bool IsProductDisabled(string ProductId)
		{
			var p = IAPInfo.GetIAPProduct(ProductId);
			return p == null || p.IsPurchased == true;
		}

		protected void CallNewOfferEvent(SpecialOfferBase specialOffer, bool isSpecialOffer)
		{
			if(onNewOffer != null)
				onNewOffer(specialOffer, isSpecialOffer);
		}

		public virtual void Update()
		{
		}

		public abstract IAP.Products.IAPProduct GetProduct();

		/// <summary>
		/// The cast throws InvalidCastException when the product is not a T.
		/// </summary>
		public IAP.Products.IAPProduct GetProduct<T>() where T : IAP.Products.IAPProduct
		{
			return (T)GetProduct();
		}
	}
}
