namespace WelbeVel.Hud
{
    /// <summary>
    /// The screen edge an objective icon sits on.
    /// </summary>
    public enum Alignment
    {
        None,
        Left,
        Right,
        Top,
        Bottem
    }
}
