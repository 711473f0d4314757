namespace WelbeVel.IAP
{
    /// <summary>
    /// Anything the shop sells: a product or a special offer.
    /// </summary>
    public interface IProduct
    {
    }
}
