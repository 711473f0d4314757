namespace WelbeVel.UI
{
    /// <summary>
    /// The buttons a MenuManager message box offers.
    /// </summary>
    public enum MessageType
    {
        Okay
    }
}
