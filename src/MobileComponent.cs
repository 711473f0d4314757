/*
 * Wires two buttons to the Android bridge and shows them only for one device type string. The
 * static Mobile caches that string across instances: while it is empty, Awake asks the Android
 * side for it, and otherwise Awake applies the cached value at once.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

/// <summary>
/// 手机类型
/// </summary>
public class MobileComponent : MonoBehaviour
{
    public Button MoreExciting;
    public Button Privacy;
    public static string Mobile = string.Empty;

    void Awake()
    {
        MoreExciting.onClick.AddListener(() => {
            AdvertisingSystem.ADShowMoreExciting();
        });
        Privacy.onClick.AddListener(() =>
        {
            AdvertisingSystem.ADShowPrivacy();
        });

        if (Mobile.Length == 0)
        {
            Debug.Log("init");
            AdvertisingSystem.ADShowMobileType();
        }
        else
        {
            MobileType_CallBack(Mobile);
        }
    }

    public void MobileType_CallBack(string type)
    {
        Mobile = type;
        Privacy.gameObject.SetActive(type== "Oppo");
        MoreExciting.gameObject.SetActive(type == "Oppo");
    }

}
