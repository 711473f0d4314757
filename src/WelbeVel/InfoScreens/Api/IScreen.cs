/*
 * Declares Show, Hide and IsShowing, the same members as IShowable.
 */
namespace WelbeVel.InfoScreens.Api {
    public interface IScreen {

        bool IsShowing { get; }

        void Show();
        void Hide();

    }
}
