namespace WelbeVel.IAP.SpecialOffers
{
    /// <summary>
    /// A product shown as an offer, with its discount text.
    /// </summary>
    public interface ISpecialOffer
    {
        string Discount { get; }
    }
}
