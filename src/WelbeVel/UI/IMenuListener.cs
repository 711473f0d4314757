namespace WelbeVel.UI
{
    /// <summary>
    /// Implemented by components on a menu that want to know when the menu is shown or hidden.
    /// </summary>
    public interface IMenuListener
    {
        void OnMenuShow();
        void OnMenuHide();
    }
}
