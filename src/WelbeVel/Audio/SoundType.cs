namespace WelbeVel.Audio
{
    /// <summary>
    /// The mixer group a sound plays through.
    /// </summary>
    public enum SoundType
    {
        UI,
        SFX,
        Music
    }
}
