using UnityEngine;

/// <summary>
/// Switches every assigned UI toggle off once no finger touches the screen, skipping null entries.
/// </summary>
public class InputToggles : MonoBehaviour
{
    public UnityEngine.UI.Toggle[] Toggles;

    private void FixedUpdate()
    {
        foreach(UnityEngine.UI.Toggle toggle in Toggles)
        {
            if (toggle == null)
                continue;

            if (toggle.isOn == true && Input.touchCount == 0)
                toggle.isOn = false;
        }
    }
}
