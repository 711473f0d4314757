/*
 * Mission condition that succeeds when the player enters a 25-unit trigger at the destination.
 * Begin adds the trigger component on the PlayerTriggers layer and registers the destination. The
 * first entry unhooks the handler, fires both success events and unregisters the destination.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReachDestinationCondition : ObjectiveCondition
{
    public Transform targetDestination;
    private TriggerObject triggerObject;
    private float triggerRadius = 25;

    public ReachDestinationCondition(Transform _targetDestination)
    {
        targetDestination = _targetDestination;
    }

    public override void Begin()
    {
        // A new TriggerObject is added each time Begin runs.
        triggerObject = targetDestination.gameObject.AddComponent<TriggerObject>();
        triggerObject.SetLayer(LayerMask.NameToLayer("PlayerTriggers"));
        triggerObject.SetRadius(triggerRadius);
        triggerObject.OnTriggerEnterEvent += DestinationReached;

        EventManager.RegisterDestination(targetDestination);
        base.Begin();
    }

    public override void Stop()
    {
        triggerObject.OnTriggerEnterEvent -= DestinationReached;
        EventManager.UnregisterDestination(targetDestination);
        base.Stop();
    }

    private void DestinationReached()
    {
        // The handler is unhooked before the success events fire, so only the first entry counts.
        triggerObject.OnTriggerEnterEvent -= DestinationReached;
        GlobalConditionSuccess?.Invoke();
        ConditionSuccess?.Invoke();
        EventManager.UnregisterDestination(targetDestination);
    }

    public override List<string> GetPrefixes()
    {
        List<string> prefixes = new List<string>();

        prefixes.Add(I2.Loc.ScriptLocalization.Get("Objectives/Reach Destination Objective"));

        return prefixes;
    }

    public override List<string> GetSuffix()
    {
        List<string> suffix = new List<string>();

        // A single empty suffix is returned, because this objective has no progress count.
        suffix.Add(string.Empty);
        return suffix;
    }
}
