/*
 * Declares Show, Hide and IsShowing, the same members as IScreen.
 */
namespace WelbeVel.InfoScreens.Api {
    public interface IShowable {

        bool IsShowing { get; }

        void Show();
        void Hide();

    }
}
