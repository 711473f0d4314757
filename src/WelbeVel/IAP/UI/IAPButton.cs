/*
 * Base component that ties a UI element to one product of the IAPManager singleton. The product
 * comes from ProductId in Awake or from SetProduct, which releases the previous product and then
 * enables the button only if the new one is unpurchased. An enabled button listens to OnPurchase,
 * and a purchase of its own product runs ProductPurchase, an empty hook for subclasses.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.UI;

using WelbeVel.IAP.Products;

namespace WelbeVel.IAP.UI {
	[IAPProductMenu(typeof(IAPProduct)), DisallowMultipleComponent]
	public abstract class IAPButton : MonoBehaviour, IPointerClickHandler {

		public enum ButtonState {
			None                    ,
			DisableObject           ,
			DisableInteractable     ,
		}

		public ButtonState ProductPurchaseState                     = ButtonState.None;
		public string ProductId                                     = string.Empty;

		public IAPProduct IAPProduct { get; protected set; }

		protected virtual void Awake() {
			if( IAPProduct == null ) {
				SetProduct( ProductId );
			}
		}

		protected virtual void Start() {}

		protected virtual void OnEnable() {}

		protected virtual void OnDisable() {}

		/// <summary>
		/// True subscribes OnProductPurchase to OnPurchase and false removes it; in this base class
		/// only DisableObject also changes visibility.
		/// </summary>
		public virtual void SetButtonState( bool value ) {
			var state = ProductPurchaseState;
			switch( state ) {
				case ButtonState.DisableObject:             gameObject.SetActive( value ); break;
			}

			if( value ) {
				Singleton<IAPManager>.Instance.OnPurchase.AddListener( OnProductPurchase );
			}
			else {
				Singleton<IAPManager>.Instance.OnPurchase.RemoveListener( OnProductPurchase );
			}
		}

		protected virtual void OnProductPurchase( IAPProduct product ) {
			if( product == null || IAPProduct == null ) {
				return;
			}

			if( IAPProduct == product ) {
				ProductPurchase();
			}
		}

		public virtual void SetProduct( string id ) {

			if( IAPProduct != null ) {
				SetButtonState( false );
			}

			ProductId = id;

			// An empty id stores the id and stops before any lookup, so IAPProduct is left as it
			// was.
			if( id == string.Empty ) {
				return;
			}

			IAPProduct = Singleton<IAPManager>.Instance.GetProduct( id );

			if( IAPProduct != null ) {
				SetButtonState( !IAPProduct.IsPurchased && IAPProduct != null );
			}
		}

		public virtual void SetProduct( IAPProduct product ) {
			if( IAPProduct != null ) {
				SetButtonState( false );
			}

			if( product == null ) {
				return;
			}

			ProductId 	= product.ID;
			IAPProduct	= product;

			if( IAPProduct != null ) {
				SetButtonState( !IAPProduct.IsPurchased && IAPProduct != null );
			}
		}

		public virtual void ProductPurchase() {}

		public virtual void OnPointerClick( PointerEventData eventData ) {
			if( IAPProduct == null )
				return;
			// Runs unless the product is purchased and the state is DisableObject or
			// DisableInteractable.
			if( IAPProduct.IsPurchased == false || ProductPurchaseState == ButtonState.None )
			{
                AdvertisingSystem.ADShowAward("2");
            }   

		}
		public void BuyTank_CallBack() { Singleton <IAPManager>.Instance.BuyProduct(IAPProduct.ID); }
		public virtual void OnDestroy() {
			// Unsubscribes so IAPManager keeps no listener on a destroyed button.
			Singleton<IAPManager>.Instance.OnPurchase.RemoveListener( OnProductPurchase );
		}

	}

}
