// Stand-in for the house-ads plugin's interstitial class: it holds the application's bundle id
// that the house-ad and rating links carry; the host sets it.
public class vg_interstitial
{
    /// <summary>The application's bundle id.</summary>
    public static string GBundleId = "";
}
