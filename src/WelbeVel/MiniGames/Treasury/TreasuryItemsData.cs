using UnityEngine;

namespace WelbeVel.MiniGames.Treasury
{
    /// <summary>
    /// The items a treasure chest can hold.
    /// </summary>
    public class TreasuryItemsData : ScriptableObject
    {
    }
}
