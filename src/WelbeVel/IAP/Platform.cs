/*
 * Lists two platform values, Android and IOS, as an enum.
 */
namespace WelbeVel.IAP
{
    public enum Platform
    {
        Android,
        IOS
    }
}
