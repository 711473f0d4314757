/*
 * A serializable UnityEvent that passes PointerEventData to each registered handler.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace WelbeVel.UI
{
    [System.Serializable]
    public class ClickEvent : UnityEvent<PointerEventData> { }
}
