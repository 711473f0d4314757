/*
 * Static holder for a list of ignored scene names, a settable IAPLocation, and a LogPurchase
 * method whose body is empty.
 */
using WelbeVel;
using BattleShip.IAP;

public class AnalyticsFacilitator
{
    private static readonly string[] ignoreScenes = { "StartUpScene", "GUI", "Essentials", "VictoryAnimation" };

    public static string IAPLocation;


    public static void LogPurchase(string ID)
    {

    }
}
