/*
 * Raises the inspector-assigned OnStart UnityEvent each time a mission begins, listening only
 * while this component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class MissionStatusEvent : MonoBehaviour
{
    public UnityEvent OnStart;

    private void Begin()
    {
        if (OnStart != null)
        {
            OnStart.Invoke();
        }
    }

    private void OnEnable()
    {
        MissionEvents.OnMissionBegin += Begin;
    }

    private void OnDisable()
    {
        MissionEvents.OnMissionBegin -= Begin;
    }
}
