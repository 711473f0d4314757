using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Marks a string field that holds the name of a MenuManager menu.
    /// </summary>
    public class MenuNameAttribute : PropertyAttribute
    {
        public MenuNameAttribute()
        {
        }
    }
}
