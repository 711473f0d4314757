/*
 * Turns the Destination transform into an arrival trigger and matches whatever enters it against
 * the inherited DestructibleItems. OnEnable adds the TriggerObject only once and subscribes to it,
 * and OnDisable unsubscribes, so enabling again does not stack handlers. Without a Destination
 * nothing is subscribed. arrivedTargets keeps each target from being reported twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Convoy targets that drive to Destination. Each target that enters the destination trigger is
/// reported once through TargetsReachedDestinationChanged.
/// </summary>
public class ConvoyObjective : MissionDestructibles
{
    public event Action<Transform> TargetsReachedDestinationChanged;

    public Transform Destination;
    public float DestinationRadius = 25;

    private TriggerObject triggerObject;
    private List<Transform> arrivedTargets = new List<Transform>();

    private void OnEnable()
    {
        if (Destination == null)
        {
            return;
        }

        if (triggerObject == null)
        {
            triggerObject = Destination.gameObject.AddComponent<TriggerObject>();
            triggerObject.SetLayer(LayerMask.NameToLayer("VehicleTrigger"));
            triggerObject.SetRadius(DestinationRadius);
        }
        triggerObject.OnTransformEnterEvent += OnTransformEnter;
    }

    private void OnDisable()
    {
        if (triggerObject != null)
        {
            triggerObject.OnTransformEnterEvent -= OnTransformEnter;
        }
    }

    private void OnTransformEnter(Transform other)
    {
        // A hit on any child of a target, such as one of its colliders, counts for that target;
        // null entries are skipped.
        Transform target = Array.Find(DestructibleItems, x => x != null && (x == other || other.IsChildOf(x)));
        if (target == null || arrivedTargets.Contains(target))
        {
            return;
        }

        arrivedTargets.Add(target);
        if (TargetsReachedDestinationChanged != null)
        {
            TargetsReachedDestinationChanged(target);
        }
    }
}
