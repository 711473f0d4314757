/*
 * Chooses whether MenuUtilitys.InterfaceFunctionCall calls OnMenuShow or OnMenuHide.
 */
namespace WelbeVel.UI
{
    public enum MenuState
    {
        Show,
        Hide
    }
}
