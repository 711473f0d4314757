using WelbeVel.InfoScreens.Api;
using WelbeVel.States.Impl;

public class HideState : StateBase {
    private IScreen _screen;

    public HideState(IScreen screen) {
        SetScreen(screen);
    }

    public void SetScreen(IScreen screen) {
        _screen = screen;
    }

    /// <summary>
    /// Hides the screen on entry; with a null screen, Enter does nothing.
    /// </summary>
    public override void Enter() {
        if (_screen != null) {
            _screen.Hide();
        }
    }
}
