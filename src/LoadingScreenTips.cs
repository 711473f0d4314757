/*
 * Each time the object is enabled, fills the text with either a localized advert tip or a random
 * localized tip that differs from the previous one. The chance of the advert tip grows with each
 * normal tip shown since the last advert.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenTips : MonoBehaviour
{
    public Text text;

    private static string[] Tips =
    {
        "You get a Daily Reward and a Daily Spin every time you log in on a new day!",
        "You can double your reward in the Result Screen by watching a video ad!",
        "You can buy a custom flag for your tank!",
        "You can get Assist Weapons by buying them in the shop, or picking them up in the game.",
        "Endless mode lets you fight an unlimited amount of enemies and places your score on a leaderboard.",
        "Starter packs are available for purchase to boost new players.",
        "Each Mission has 3 difficulties. A new difficulty is unlocked after completing a whole Episode."
    };

    /// <summary>
    /// adCounter is per instance and goes back to 0 after an advert tip. lastTip is static, so all
    /// instances and GetTip avoid the same repeat.
    /// </summary>
    private int adCounter = 0;
    private static int lastTip = -1;

    // Use this for initialization
    void OnEnable () {
        string message = string.Empty;
        // Random.Range with integers returns 0..99. With adCounter 0, only a roll of 0 passes (1
        // in 100); 1 gives 34 in 100, 2 gives 67 in 100, and 3 or more always passes.
        if (UnityEngine.Random.Range(0, 100) <= 33 * adCounter)
        {
            adCounter = 0;
            message = I2.Loc.ScriptLocalization.Get("Loading Screen Tips/Tip Ad");
        }
        else
        {
            adCounter++;
            int tip = -1;
            // Rolls again until the tip differs from the last one, which needs at least two tips
            // to end.
            while (tip == -1 || tip == lastTip)
            {
                tip = UnityEngine.Random.Range(0, Tips.Length);
            }
            lastTip = tip;
            // The shown tip is read from localization by its index.
            message = I2.Loc.ScriptLocalization.Get("Loading Screen Tips/Tip " + tip);
        }

        text.text = message;
    }

    public static string GetTip()
    {
        int tip = -1;
        while (tip == -1 || tip == lastTip)
        {
            tip = Random.Range(0, Tips.Length);
        }
        // Records lastTip like OnEnable, and returns the untranslated English tip.
        lastTip = tip;
        return Tips[tip];
    }
}
