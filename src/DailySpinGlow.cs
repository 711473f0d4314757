/*
 * On Start, shows the glow when saved free spins (counted as 2 when the key is missing) or
 * purchased spins are above zero, and hides it otherwise. CheckSpins can also be called from
 * outside to refresh the glow.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailySpinGlow : MonoBehaviour {

    public GameObject Glow;

    // Use this for initialization
    void Start () {
        CheckSpins();
	}

    public void CheckSpins()
    {
        if (SecurePlayerPrefs.GetInt("SpinTheWheel_SpinCount", 2) > 0)
        {
            Glow.SetActive(true);
        }
        else if (SecurePlayerPrefs.GetInt("SpinTheWheel_IAPSpins", 0) > 0)
        {
            Glow.SetActive(true);
        }
        else
        {
            Glow.SetActive(false);
        }
    }
}
