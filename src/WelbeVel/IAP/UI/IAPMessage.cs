/*
 * Shows message boxes through MenuManager for the purchase success and failure events of the
 * IAPManager on the same object, and sets Account.CanShowAd to false after any successful
 * purchase.
 */
using UnityEngine;
using UnityEngine.UI;

using I2.Loc;

using WelbeVel.UI;
using WelbeVel.IAP.Products;

namespace WelbeVel.IAP.UI {
	[RequireComponent(typeof(IAPManager))]
	public class IAPMessage : MonoBehaviour {

		protected void Start() {
			Singleton<IAPManager>.Instance.OnPurchase.AddListener( ProductPurchase );
			Singleton<IAPManager>.Instance.OnFail.AddListener( FailPurchaseProduct );
		}

		protected void ProductPurchase( IAPProduct product ) {
			var defaultProduct = product as DefaultProduct;

			var productTitel = "IAP Product";
			if( defaultProduct != null ) {
				productTitel = defaultProduct.Titel;
			}

			if( MenuManager.Instance != null ) { 
				// The success text comes from localization, with an English fallback when the key
				// yields nothing.
				var textSuccess = ScriptLocalization.Get( "Messages/Purchase Success Text" );

				if( string.IsNullOrEmpty( textSuccess ) ) {
					textSuccess = "Successfully purchased product ";
				}

				var titel = productTitel != string.Empty ? productTitel : ScriptLocalization.Get( "Messages/Purchase Title" );
				titel = "新坦克";

				MenuManager.Instance.MessageBox( textSuccess, titel, MessageType.Okay );
            }

            // Runs even when no MenuManager exists, so ads stay off after a purchase either way.
            Singleton<Account>.Instance.CanShowAd = false;
		}
		protected void FailPurchaseProduct( string errorMessage, IAPProduct product ) {
			if( MenuManager.Instance != null ) {
				MenuManager.Instance.MessageBox( errorMessage, "IAP Error", MessageType.Okay );
			}
		}

	}
}
