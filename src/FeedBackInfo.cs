public class FeedBackInfo
{
    /// <summary>
    /// The currency a feedback object pays out when it arrives.
    /// </summary>
    public enum FeedBackType
    {
        Cash,
        Gold
    }
}
