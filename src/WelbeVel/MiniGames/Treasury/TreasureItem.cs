/*
 * A class marked System.Serializable that declares no fields or methods.
 */
namespace WelbeVel.MiniGames.Treasury
{
    [System.Serializable]
    public class TreasureItem
    {
    }
}
