using UnityEngine;

namespace WelbeVel.IAP
{
    /// <summary>
    /// The IAP name of WelbeVel.Singleton; both share the same Instance.
    /// </summary>
    public class Singleton<T> : WelbeVel.Singleton<T> where T : MonoBehaviour
    {

    }
}
