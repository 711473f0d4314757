/*
 * Declares attributes that carry product-type metadata: IAPProductMenuAttribute tags a button
 * class with the product type it serves and an optional special-offer flag,
 * IAPProductsNameAttribute names a product type for a field, defaulting to IAPProduct, and
 * IAPTypeAttribute is a data-free marker, as on IAPLoadUIPrefabs.Types.
 */
using System;
using UnityEngine;

using WelbeVel.IAP.Products;

namespace WelbeVel.IAP.UI {

	[AttributeUsage(AttributeTargets.Class)]
	public class IAPProductMenuAttribute : Attribute {

		public readonly Type Type;
		/// <summary>
		/// False unless the two-argument constructor sets it.
		/// </summary>
		public readonly bool SpecialOffer;

		public IAPProductMenuAttribute( Type type ) {
			Type = type;
		}
		public IAPProductMenuAttribute( Type type, bool specialOffer ) {
			Type = type;
			SpecialOffer = specialOffer;
		}
	}

	public class IAPProductsNameAttribute : PropertyAttribute {
		
		protected Type productType;

		public IAPProductsNameAttribute() {
			productType = typeof( IAPProduct );
		}

		public IAPProductsNameAttribute( Type customType ) {
			productType = customType;
		}

		public virtual Type ProductType {
			get { return productType; }
		}
	}

	public class IAPSpecialOfferMenuAttribute : IAPProductsNameAttribute {
		
		public IAPSpecialOfferMenuAttribute() {
			productType = typeof( SpecialOffers.SpecialOfferBase );
		}
	}

	public class IAPTypeAttribute : PropertyAttribute {
		
		public IAPTypeAttribute() {}

	}
}
