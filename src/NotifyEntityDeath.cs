/*
 * When the Health component on this object reports death, sends the configured event name to every
 * behavior tree the BehaviorManager instance tracks. Without a Health component, nothing is
 * subscribed.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class NotifyEntityDeath : MonoBehaviour
{
    public string Event = "OnPlayerDeath";

    private void OnEnable()
    {
        Health health = GetComponent<Health>();
        if (health != null)
        {
            health.OnDeath += Notify;
        }
    }

    private void OnDisable()
    {
        Health health = GetComponent<Health>();
        if (health != null)
        {
            health.OnDeath -= Notify;
        }
    }

    private void Notify()
    {
        foreach (BehaviorManager.BehaviorTree behaviorTree in BehaviorManager.instance.BehaviorTrees)
        {
            behaviorTree.behavior.SendEvent(Event);
        }
    }
}
