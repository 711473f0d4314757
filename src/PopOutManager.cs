/*
 * Keeps a single persistent popup that shows a message in its first child. Pressing Continue hides
 * that child and starts the pause screen through PopMananager.instance, which must already exist.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 弹窗
/// </summary>
public class PopOutManager : MonoBehaviour
{
    static public PopOutManager instance;
    public Button Continue;
    public Text OutText;

    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
            Continue.onClick.AddListener(() => {
                HidePopImage();
                PopMananager.instance.popComponent.ShowPopImage();

            });
        }
        else
            Destroy(this.gameObject);
    }

    /// <summary>
    /// 弹窗
    /// </summary>
    public void ShowPopImage(string str)
    {
        OutText.text = str;
        // Child 0 is taken as the popup panel, while the root object itself stays active.
        this.transform.GetChild(0).gameObject.SetActive(true);
        Debug.Log(str);
    }

    public void HidePopImage()
    {
        this.transform.GetChild(0).gameObject.SetActive(false);
    }

}
