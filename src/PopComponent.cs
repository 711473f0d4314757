/*
 * Shows a pause screen before play continues. ShowPopImage freezes time, requests a native ad,
 * shows one random image and starts a two-second countdown. Continue then hides every image and
 * restores timeScale to 1.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 插屏展示之前
/// </summary>
public class PopComponent : MonoBehaviour
{
    public Image[] popImages;
    public Button Continue;

    public float DelayPopTime;

    public Image bar;

    void Awake()
    {
        for (int i = 0; i < popImages.Length; i++)
        {
            popImages[i].gameObject.SetActive(false);
        }
        Continue.onClick.AddListener(() => {
            Continue.gameObject.SetActive( false);
            HideImage();
        });
    }

    private void Update()
    {
        if (DelayPopTime > 0)
        {
            DelayPopTime -= Time.unscaledDeltaTime;
            // Uses unscaled time because timeScale is 0 here. The bar fills from 0 to 1 over the
            // two seconds, so 1.5 s left gives 0.25.
            bar.fillAmount = 1f - DelayPopTime / 2f;
            if(DelayPopTime <= 0)
            {
                Continue.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 插屏展示
    /// </summary>
    public void ShowPopImage()
    {
        Time.timeScale = 0;
        Debug.Log("ShowPopImage");
        AdvertisingSystem.ADShowNative();
        // Integer Random.Range excludes the maximum, so every image can be picked. The array needs
        // at least one entry.
        popImages[Random.Range(0, popImages.Length)].gameObject.SetActive(true);
        DelayPopTime = 2f;
        Continue.gameObject.SetActive(false);
    }

    public void HideImage()
    {
        Time.timeScale = 1;
        for (int i = 0; i < popImages.Length; i++)
        {
            popImages[i].gameObject.SetActive(false);
        }
    }

    //插屏广告播放完关闭
    public void Native_CallBack()
    {
        Continue.gameObject.SetActive(true);
    }

}
