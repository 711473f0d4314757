using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Marks a button that belongs to a menu screen, as opposed to the HUD button of the same
    /// name. UIButton looks for it.
    /// </summary>
    public class MenuButton : MonoBehaviour
    {
    }
}
