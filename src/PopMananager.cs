using UnityEngine;

/// <summary>
/// 插屏广告
/// </summary>
public class PopMananager : MonoBehaviour
{

    /// <summary>
    /// Only the first instance survives across scenes; later copies destroy themselves in Awake.
    /// </summary>
    public static PopMananager instance;
    [HideInInspector]
    public PopComponent popComponent;

    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
            // PopComponent must sit on the same object, since other scripts reach it through
            // instance.popComponent.
            popComponent = GetComponent<PopComponent>();
        }
        else
            Destroy(this.gameObject);
    }

#if UNITY_EDITOR
    private void Update()
    {
        if (Input.GetKeyDown("r"))
        {
            PlayerPrefs.DeleteAll();//测试使用
        }
    }
#endif


}
