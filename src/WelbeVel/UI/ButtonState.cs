namespace WelbeVel.UI
{
    /// <summary>
    /// What UIButton.SetButtonState changes: interactable, selected or active.
    /// </summary>
    public enum ButtonState
    {
        DisableButton,
        SelectButton,
        HideButton
    }
}
