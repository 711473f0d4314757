/*
 * Forwards ad and platform requests from C# to the Android side. Each static method takes the
 * current activity from com.unity3d.player.UnityPlayer through JNI and calls the Java method of
 * the same name on it. The using blocks dispose the JNI class and object references after each
 * call. Any exception, such as a missing Java method or an unavailable Android bridge, is caught
 * and discarded, so callers get neither a result nor an error.
 */
using UnityEngine;

/// <summary>
/// 广告系统桥梁
/// </summary>
public class AdvertisingSystem
{

    /// <summary>
    /// Calls ADShowTable with no arguments and, unlike most methods here, logs nothing first.
    /// </summary>
    public static void ADShowTable()
    {
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("ADShowTable");
                }
            }
        }
        catch (System.Exception ex)
        {
        }
    }
    /// <summary>
    /// 显示原生广告
    /// </summary>
    public static void ADShowNative()
    {
        // Called from Account.PurchaseItem when funds are short and from
        // PopComponent.ShowPopImage. The log line is written even when the Java call then fails.
        Debug.Log("ADShowNative");
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("ADShowNative");
                }
            }
        }
        catch (System.Exception ex)
        {
        }
    }

    /// <summary>
    /// 显示原生广告
    /// </summary>
    public static void ADShowNativeCall()
    {
        // A separate Java entry point from ADShowNative, called with the same empty argument list.
        Debug.Log("ADShowNativeCall");
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("ADShowNativeCall");
                }
            }
        }
        catch (System.Exception ex)
        {
        }
    }

    /// <summary>
    /// 显示积分墙
    /// </summary>
    public static void ADShowAward(string award)
    {
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // The award string goes in the argument array as the Java method's only
                    // parameter.
                    jo.Call("ADShowAward",new object[] { award});
                }
            }
        }
        catch (System.Exception ex)
        {
        }

    }

    /// <summary>
    /// Calls ADShowQuit with no arguments and no log line.
    /// </summary>
    public static void ADShowQuit()
    {
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("ADShowQuit");
                }
            }
        }
        catch (System.Exception ex)
        {
        }
    }

    /// <summary>
    /// 查看更多游戏
    /// </summary>
    public static void ADShowMoreExciting()
    {
        // Bound to MobileComponent's MoreExciting button.
        Debug.Log("ADShowMoreExciting");
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("ADShowMoreExciting");
                }
            }
        }
        catch (System.Exception ex)
        {
        }
    }

    /// <summary>
    /// 查看隐私协议
    /// </summary>
    public static void ADShowPrivacy()
    {
        // Bound to MobileComponent's Privacy button.
        Debug.Log("ADShowPrivacy");
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("ADShowPrivacy");
                }
            }
        }
        catch (System.Exception ex)
        {
        }
    }

    /// <summary>
    /// 查看手机类型
    /// </summary>
    public static void ADShowMobileType()
    {
        // Returns nothing here. MobileComponent calls this while its cached type string is empty,
        // and only applies a type when MobileType_CallBack is invoked.
        Debug.Log("ADShowMobileType");
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("ADShowMobileType");
                }
            }
        }
        catch (System.Exception ex)
        {
        }
    }

}
