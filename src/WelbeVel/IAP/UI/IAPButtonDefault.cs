/*
 * Default button that fills price, title and sprite from a DefaultProduct and mirrors the product
 * state on the required UIButton. It re-applies that state on every enable and unsubscribes from
 * OnPurchase on disable, so a disabled button ignores purchases.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.UI;

using WelbeVel.IAP.Products;

namespace WelbeVel.IAP.UI {
	[IAPProductMenu(typeof(DefaultProduct))]
	[RequireComponent(typeof(UIButton))]
	public class IAPButtonDefault : IAPButton {

		[Header("IAP Info")]
		public Text PriceText;
		public Text TitleText;
		public Text DescriptionText;
		public Image Image;

		protected UIButton button;

		protected override void Awake() {
			// Cached before base.Awake, because that call reaches SetButtonState, which reads
			// button for DisableObject and DisableInteractable.
			button 		= GetComponent<UIButton>();
			base.Awake();
		}

		protected override void OnEnable() {
			base.OnEnable();

			if( IAPProduct != null ) {
				SetButtonState( !IAPProduct.IsPurchased );

				if( !IAPProduct.IsPurchased ) {
					Singleton<IAPManager>.Instance.OnPurchase.AddListener( OnProductPurchase );
				}
			}
		}

		protected override void OnDisable() {
			base.OnDisable();
			Singleton<IAPManager>.Instance.OnPurchase.RemoveListener( OnProductPurchase );
		}

		public override void SetProduct( string id ) {
			base.SetProduct( id );

			if( id == string.Empty ) {
				return;
			}

			SetButtonInfo();
		}

		public override void SetProduct( IAPProduct product ) {
			base.SetProduct( product );

			if( product == null ) {
				return;
			}

			SetButtonInfo();
		}

		protected virtual void SetButtonInfo() {
			var defaultProduct = IAPProduct as DefaultProduct;
			if( defaultProduct == null ) {
				return;
			}

            // Texts are set only when both Image and the product sprite exist, and then TitleText
            // and PriceText must be assigned.
            if ( Image != null && defaultProduct.Sprite != null ) {
				Image.sprite = defaultProduct.Sprite;
				TitleText.text = defaultProduct.Titel;
				PriceText.text = defaultProduct.Price.ToString();
            }
		}

		/// <summary>
		/// Once the product reports purchased, this passes false, which drops the listener and, in
		/// DisableObject or DisableInteractable mode, blocks the button.
		/// </summary>
		public override void ProductPurchase() {
			if( IAPProduct != null ) {
				SetButtonState( !IAPProduct.IsPurchased );
			}
		}

		public override void SetButtonState( bool value ) {
			var state = ProductPurchaseState;
			switch( state ) {
				case ButtonState.DisableObject:
					button.Interactable = value;
					gameObject.SetActive( value );
					break;

				// Keeps the object visible and only blocks clicks.
				case ButtonState.DisableInteractable:
					button.Interactable = value;
					break;
			}

			if( value ) {
				Singleton<IAPManager>.Instance.OnPurchase.AddListener( OnProductPurchase );
			}
			else {
				Singleton<IAPManager>.Instance.OnPurchase.RemoveListener( OnProductPurchase );
			}
		}

	}

}
