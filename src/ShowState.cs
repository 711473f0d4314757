/*
 * State whose Enter shows its screen. With a null screen, entering does nothing, and SetScreen
 * swaps the screen for later entries.
 */
using WelbeVel.InfoScreens.Api;
using WelbeVel.States.Impl;

public class ShowState : StateBase {
    private IScreen _screen;

    public ShowState(IScreen screen) {
        SetScreen(screen);
    }

    public void SetScreen(IScreen screen) {
        _screen = screen;
    }

    public override void Enter() {
        if (_screen != null) {
            _screen.Show();
        }
    }
}
