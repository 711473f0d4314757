/*
 * Tells the IMenuListener components on a menu's RectTransform that the menu was shown or hidden;
 * MenuManager calls it right after switching that menu's GameObject on or off.
 */
using UnityEngine;

namespace WelbeVel.UI
{
    public static class MenuUtilitys
    {
        /// <summary>
        /// Tells every IMenuListener on the target that its menu was shown or hidden.
        /// </summary>
        public static void InterfaceFunctionCall(RectTransform target, MenuState state)
        {
            if (target == null)
                return;

            // GetComponents reads only the target's own GameObject, not its children, so listeners
            // must sit on the menu root.
            IMenuListener[] listeners = target.GetComponents<IMenuListener>();
            for (int i = 0; i < listeners.Length; i++)
            {
                switch (state)
                {
                    case MenuState.Show:
                        listeners[i].OnMenuShow();
                        break;
                    case MenuState.Hide:
                        listeners[i].OnMenuHide();
                        break;
                }
            }
        }
    }
}
