namespace WelbeVel.UI
{
    /// <summary>
    /// How UIDraggable maps the pointer to its target: Local for screen space canvases,
    /// WorldToScreen for targets placed in the world and seen through a camera.
    /// </summary>
    public enum ScreenType
    {
        Local,
        WorldToScreen
    }
}
