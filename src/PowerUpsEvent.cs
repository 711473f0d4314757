/*
 * Bridges EventManager special-item events to UnityEvents set in the inspector. A click raises
 * OnClick and a use raises OnUse with the special's type, each only when the amount sent with it
 * is positive. Subscriptions follow enable and disable.
 */
using UnityEngine;
using UnityEngine.Events;

public class PowerUpsEvent : MonoBehaviour
{
    /// <summary>
    /// A concrete serializable subclass lets Unity serialize and show the generic UnityEvent in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class SpecialUnityEvent : UnityEvent<SpecialType>
    {

    }

    public SpecialUnityEvent OnUse;
    public SpecialUnityEvent OnClick;

    void OnEnable()
    {
        EventManager.OnSpecialClick += OnSpecialClicked;
        EventManager.OnSpecialUsed += OnSpecialUsed;
    }

    void OnDisable()
    {
        EventManager.OnSpecialClick -= OnSpecialClicked;
        EventManager.OnSpecialUsed -= OnSpecialUsed;
    }

    void OnSpecialUsed(SpecialType item, int amount)
    {
        // An amount of zero or less raises nothing.
        if (amount > 0)
        {
            if (OnUse != null)
            {
                OnUse.Invoke(item);
            }
        }
    }

    void OnSpecialClicked(SpecialType item, int amount)
    {
        if (amount > 0)
        {
            if (OnClick != null)
            {
                OnClick.Invoke(item);
            }
        }
    }
}
