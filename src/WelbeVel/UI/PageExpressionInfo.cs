using UnityEngine.UI;

namespace WelbeVel.UI
{
    /// <summary>
    /// A page text and its expression. {Current}, {Total} and {CurrentName} are replaced by the
    /// page number, the page count and the name of the current menu.
    /// </summary>
    [System.Serializable]
    public class PageExpressionInfo
    {
        public Text PageText;
        public string PageExpression = "{Current}/{Total}";
    }
}
