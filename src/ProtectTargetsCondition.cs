/*
 * Mission condition about keeping protected targets alive. It fails once fewer than
 * requiredAliveTargets remain, and it succeeds once that many have reached a destination. The
 * constructor gathers the items from every group into one targets array and subscribes to convoy
 * arrival events. Begin subscribes to kill events and fails at once if the count is already too
 * low. The kill handler lowers aliveTargets, reports the change and checks the threshold again.
 * The prefix and suffix build the objective text from the first group and the live count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelbeVel.Utility;

public class ProtectTargetsCondition : ObjectiveCondition
{
    protected Transform[] targets;
    public readonly uint requiredAliveTargets;
    public uint aliveTargets { get; protected set; }

    private uint destinationReachedTargets;
    public uint DestinationReachedTargets { get { return destinationReachedTargets; } }

    public readonly MissionDestructibles[] destructibles;

    private int groupAmount;

    public ProtectTargetsCondition(MissionDestructibles[] _destructibles, uint _requiredTargets)
    {
        requiredAliveTargets = _requiredTargets;
        List<Transform> transforms = new List<Transform>();
        uint destroyedItems = 0;
        for (int i = 0; i < _destructibles.Length; i++)
        {
            destroyedItems += _destructibles[i].DestroyedItems;
            for (int j = 0; j < _destructibles[i].DestructibleItems.Length; j++)
            {
                transforms.Add(_destructibles[i].DestructibleItems[j]);
            }

            if (_destructibles[i] is ConvoyObjective)
            {
                ConvoyObjective convoy = _destructibles[i] as ConvoyObjective;
                // Convoy arrivals are subscribed here in the constructor, not in Begin, so the
                // handler stays attached across Begin and Stop.
                convoy.TargetsReachedDestinationChanged += TargetsReachedDestination;
            }
        }

        targets = transforms.ToArray();

        // The alive count is the total number of items minus the destroyed counts of all groups.
        // For example, three groups of 4 items with 2 already destroyed give 10.
        aliveTargets = (uint)targets.Length - destroyedItems;
        this.destructibles = _destructibles;

        groupAmount = _destructibles.Length;
    }

    public override void Begin()
    {
        EventManager.OnAllyKilled += OnTargetKilled;
        EventManager.OnEnemyKilled += OnTargetKilled;
        base.Begin();

        // The check comes after base.Begin, so the condition is already active when the failure
        // fires.
        if (aliveTargets < requiredAliveTargets)
        {
            TargetsDestroyed();
        }
    }

    public override void Stop()
    {
        EventManager.OnAllyKilled -= OnTargetKilled;
        EventManager.OnEnemyKilled -= OnTargetKilled;
        base.Stop();
    }

    private void TargetsReachedDestination(Transform target)
    {
        // Arrivals of transforms that are not protected targets are ignored.
        if (targets.FirstOrDefault(x => x == target) == null)
        {
            return;
        }
        destinationReachedTargets++;
        // Success uses the same threshold as failure. With 3 required, the third arrival fires
        // success, and because the count keeps growing, each later arrival fires it again.
        if (destinationReachedTargets >= requiredAliveTargets)
        {
            GlobalConditionSuccess?.Invoke();
            ConditionSuccess?.Invoke();
        }
    }

    private void OnTargetKilled(Transform targetTransform)
    {
        // Kills that happen while the condition is not active are not counted.
        if (_active)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                // Null entries are skipped. The loop does not break on a match, so a transform
                // listed twice is counted twice.
                if (targets[i] != null && targets[i].transform == targetTransform)
                {
                    aliveTargets--;
                    ConditionChanged();

                    // For example, with 5 alive and 4 required, the second kill drops the count to
                    // 3 and triggers the failure.
                    if (aliveTargets < requiredAliveTargets)
                    {
                        TargetsDestroyed();
                    }
                }
            }
        }
    }

    private void TargetsDestroyed()
    {
        EventManager.OnAllyKilled -= OnTargetKilled;

        GlobalConditionFail?.Invoke();
        ConditionFail?.Invoke();
    }

    public override int GetConditionAmount()
    {
        return groupAmount;
    }

    public override List<string> GetPrefixes()
    {
        List<string> prefixes = new List<string>();

        string groupPrefix = string.Empty;

        // The prefix is chosen in order of precedence: the localised group ID first, then the
        // group description, then the generic localised objective text.
        if (!string.IsNullOrEmpty(destructibles[0].LocalisedID))
        {
            groupPrefix = I2.Loc.ScriptLocalization.Get(destructibles[0].LocalisedID) + " ";
        }
        if (!string.IsNullOrEmpty(destructibles[0].Description) && string.IsNullOrEmpty(groupPrefix))
        {
            groupPrefix = destructibles[0].Description + " ";
        }
        if (string.IsNullOrEmpty(groupPrefix))
        {
            groupPrefix = I2.Loc.ScriptLocalization.Get("Objectives/Protect Targets Objective");
        }

        prefixes.Add(groupPrefix);

        return prefixes;
    }

    public override List<string> GetSuffix()
    {
        List<string> suffix = new List<string>();

        string color = aliveTargets < requiredAliveTargets ? "<color=orange>" : "<color=green>";
        // The count shown is capped at the requirement. With 5 required, 7 alive shows a green 5/5
        // and 3 alive shows an orange 3/5.
        suffix.Add(color + Mathf.Min(aliveTargets, requiredAliveTargets) + "/" + requiredAliveTargets + "</color>");

        return suffix;
    }
}
