/*
 * Rating prompt driven by saved preference values. Awake shows the screen once AskToRate reaches
 * 3, unless NoRate is set. Rate opens the store page and stops further prompts. NotNow resets the
 * counter and sets the rate-button flag.
 */
using UnityEngine;

public class RateScreen : MonoBehaviour
{
    public GameObject Screen;

    private void Awake()
    {
        // A NoRate value of 1 skips both the button check and the screen check.
        if (PlayerPrefs.GetInt("NoRate", 0) == 0)
        {
            if (PlayerPrefs.GetInt("ShowRateButton", 0) == 1)
            {
                ShowRateButton();
            }

            if (PlayerPrefs.GetInt("AskToRate", 0) >= 3)
            {
                Screen.gameObject.SetActive(true);
            }
        }
    }

    private void ShowRateButton()
    {

    }

    /// <summary>
    /// On Rate button pressed
    /// </summary>
    public void Rate()
    {
        // The store page is chosen by the bundle ID from vg_interstitial.
        Application.OpenURL("market://details?id=" + vg_interstitial.GBundleId);
        PlayerPrefs.SetInt("NoRate", 1);
        Close();
    }

    /// <summary>
    /// On Not Now button pressed
    /// </summary>
    public void NotNow()
    {
        // The counter goes back to 0, so Awake will not show the screen until it reaches 3 again.
        PlayerPrefs.SetInt("AskToRate", 0);
        PlayerPrefs.SetInt("ShowRateButton", 1);
        ShowRateButton();
        Close();
    }

    private void Close()
    {
        Screen.gameObject.SetActive(false);
    }
}
