namespace WelbeVel.IAP.SpecialOffers
{
    /// <summary>
    /// How a daily offer picks its next product: the next in the list, or a random one.
    /// </summary>
    public enum ProductOrder
    {
        Step,
        Random
    }
}
