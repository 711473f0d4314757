/*
 * A concrete UnityEvent<bool> marked serializable, so it can appear in the inspector.
 */
using UnityEngine.Events;

namespace WelbeVel.UI
{
    [System.Serializable]
    public class BoolEvent : UnityEvent<bool> { }
}
