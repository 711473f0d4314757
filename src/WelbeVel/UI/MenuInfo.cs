using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// One menu a MenuManager knows: its name and the RectTransform that holds it.
    /// </summary>
    [System.Serializable]
    public class MenuInfo
    {
        public string Name;
        public RectTransform MenuRect;
    }
}
