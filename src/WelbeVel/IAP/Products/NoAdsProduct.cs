/*
 * Product type with an empty purchase hook; the purchase flag is still recorded.
 */
namespace WelbeVel.IAP.Products
{
    public class NoAdsProduct : DefaultProduct
    {
        protected override void ProductPurchase()
        {
        }
    }
}
