/*
 * Builds a shop list at Start: every DefaultProduct from IAPManager with ShowUI set, optionally
 * limited to the type names in Types, is sorted by price and gets its own Prefab instance under
 * SpawnParent. Each instance's IAPButtonDefault receives the product through SetProduct, which
 * fills its texts. OrderList can sort by price, name or id in either direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using WelbeVel.Utility;
using WelbeVel.UI;

using WelbeVel.IAP.Products;

namespace WelbeVel.IAP.UI {
	public class IAPLoadUIPrefabs : MonoBehaviour {

		/// <summary>
		/// Filter a specific product type. Don't need to fill for all products
		/// </summary>
		[IAPType]
		public string[] Types;

		public enum OrderPropertyType {
			Price					,
			Name					,
			Id						,
		}
		public OrderPropertyType OrderProperty;

		public enum OrderByType {
			Ascend					,
			Descend					,
		}
		public OrderByType OrderBy;

		public GameObject Prefab;

		public Transform SpawnParent;

		protected virtual void Start() {
			if( Prefab == null ) {
				Debug.LogError( "IAPButtonPrefab is NULL" );
				return;
			}

			if( SpawnParent == null ) {
				SpawnParent = transform;
			}

			var filterTypes = new Type[Types.Length];
			for( var i = 0; i < Types.Length; i++ ) {
				// Type.GetType returns null for a name it cannot resolve, and such an entry then
				// matches no product.
				filterTypes[i] = Type.GetType( Types[i] );
			}

			var allProducts = Singleton<IAPManager>.Instance.GetAllProducts();
			var defaultProducts 	= new List<DefaultProduct>();
			foreach( var iapProduct in allProducts ) {
				var product = iapProduct as DefaultProduct;
				if( product != null && product.ShowUI == true ) {
					if( Types.Length == 0 ) {
						defaultProducts.Add( product );
					}
					else if( filterTypes.Contains( iapProduct.GetType() ) == true ) {
						defaultProducts.Add( product );
					}
				}
			}

			// Sorts on Price alone; prices 5, 1, 3 become 1, 3, 5 when ascending.
			switch( OrderBy ) {
				case OrderByType.Ascend:
					defaultProducts = defaultProducts.OrderBy( x => x.Price ).ToList();
					break;

				case OrderByType.Descend:
					defaultProducts = defaultProducts.OrderByDescending( x => x.Price ).ToList();
					break;
				
			}

			foreach( var defaultProduct in defaultProducts ) {
				CreateIAPButton( defaultProduct );
			}

		}

		protected virtual List<DefaultProduct> OrderList( List<DefaultProduct> products ) {
			switch( OrderBy ) {
				case OrderByType.Ascend:
					switch( OrderProperty ) {
						case OrderPropertyType.Price: 	return products.OrderBy( x => x.Price ).ToList(); 	
						case OrderPropertyType.Name: 	return products.OrderBy( x => x.name ).ToList(); 	
						case OrderPropertyType.Id: 		return products.OrderBy( x => x.ID ).ToList();		
					}
					break;

				case OrderByType.Descend:
					switch( OrderProperty ) {
						case OrderPropertyType.Price: 	return products.OrderByDescending( x => x.Price ).ToList(); 	
						case OrderPropertyType.Name: 	return products.OrderByDescending( x => x.name ).ToList(); 			
						case OrderPropertyType.Id: 		return products.OrderByDescending( x => x.ID ).ToList();				
					}
					break;
				
			}
			// Reached only for enum values outside the cases, returning the input list unchanged.
			return products;
		}

		protected virtual void CreateIAPButton( IAPProduct product ) {
			var go = Instantiate<GameObject>( Prefab.gameObject, SpawnParent );
			go.name = product.ID;

			// The cast requires the prefab root to carry a RectTransform, so a non-UI prefab
			// throws here.
			var rectTransform = (RectTransform)go.transform;
			rectTransform.ResetLocalRectTransform();

			// If neither the root nor a child has an IAPButtonDefault, the instance stays without
			// a product.
			var script = go.GetComponent<IAPButtonDefault>() ?? go.GetComponentInChildren<IAPButtonDefault>();
			if( script != null ) {
				script.SetProduct( product );
			}
		}

	}

}
