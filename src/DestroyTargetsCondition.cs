/*
 * Counts kills of the targets listed in the destructible groups and raises success once the
 * requirement is met. The constructor starts from the groups' earlier destroyed counts and caps
 * the total requirement. Begin subscribes to EventManager.OnEnemyKilled and registers every
 * target. Each kill is matched to its group, counted once and checked again. Stop and success both
 * unsubscribe. GetPrefixes and GetSuffix give the label and progress of each line,
 * GetConditionAmount lines in all.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Succeeds once enough targets of the destructibles are killed: requiredTargets in total, or,
/// with useSeperateRequiredTargets, the required amount of every group.
/// </summary>
public class DestroyTargetsCondition : ObjectiveCondition
{
    public readonly MissionDestructibles[] destructibles;
    public uint requiredTargets;
    public bool useSeperateRequiredTargets;
    public uint[] groupRequiredTargets;
    /// <summary>
    /// One entry per group, in the order of destructibles; groupRequiredTargets may be shorter than
    /// that.
    /// </summary>
    public uint[] groupDestroyedTargets;
    public uint destroyedTargets;

    /// <summary>
    /// Transforms already counted, so a second kill event for the same target adds nothing.
    /// </summary>
    private List<Transform> killedTargets = new List<Transform>();

    public DestroyTargetsCondition(MissionDestructibles[] _destructibles, uint _requiredTargets, bool _useSeperateRequiredTargets, uint[] _groupRequiredTargets)
    {
        destructibles = _destructibles;
        useSeperateRequiredTargets = _useSeperateRequiredTargets;
        groupRequiredTargets = _groupRequiredTargets ?? new uint[0];
        groupDestroyedTargets = new uint[destructibles.Length];

        // Targets destroyed before the objective started already count.
        uint targetAmount = 0;
        for (int i = 0; i < destructibles.Length; i++)
        {
            groupDestroyedTargets[i] = destructibles[i].DestroyedItems;
            destroyedTargets += groupDestroyedTargets[i];
            // targetAmount sums all groups: groups of 4, 4 and 4 give 12, so a requirement of 20
            // becomes 12.
            targetAmount += (uint)destructibles[i].DestructibleItems.Length;
        }

        // The difficulty raises the requirement, but never past the number of targets.
        requiredTargets = (uint)Mathf.Min(_requiredTargets, targetAmount);
    }

    public override void Begin()
    {
        EventManager.OnEnemyKilled += OnTargetKilled;
        foreach (MissionDestructibles group in destructibles)
            foreach (Transform target in group.DestructibleItems)
                EventManager.RegisterTargetEnemy(target);
        base.Begin();

        // Checked right away, since the counts taken in the constructor may already meet the
        // requirement and then success comes at once.
        CheckTargets();
    }

    public override void Stop()
    {
        EventManager.OnEnemyKilled -= OnTargetKilled;
        base.Stop();
    }

    private void OnTargetKilled(Transform targetTransform)
    {
        // Kills before Begin or after Stop are ignored through _active.
        if (!_active || killedTargets.Contains(targetTransform))
        {
            return;
        }

        for (int i = 0; i < destructibles.Length; i++)
        {
            for (int j = 0; j < destructibles[i].DestructibleItems.Length; j++)
            {
                // The first group that lists the transform gets the kill; the return keeps another
                // group that lists the same target from counting it too.
                if (destructibles[i].DestructibleItems[j] != null && destructibles[i].DestructibleItems[j] == targetTransform)
                {
                    killedTargets.Add(targetTransform);
                    groupDestroyedTargets[i]++;
                    destroyedTargets++;
                    // Raised on every counted kill, also on the one that completes the condition.
                    ConditionChanged();
                    CheckTargets();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// A group without its own entry uses the shared requirement, limited to its own targets.
    /// </summary>
    private uint GetRequiredTargets(int group)
    {
        // With groupRequiredTargets {2} and requiredTargets 5, group 0 of 4 targets needs 2, and
        // group 1 of 3 targets needs min(5, 3) = 3.
        uint required = (group < groupRequiredTargets.Length) ? groupRequiredTargets[group] : requiredTargets;
        return (uint)Mathf.Min(required, destructibles[group].DestructibleItems.Length);
    }

    private bool TargetsDestroyed()
    {
        if (!useSeperateRequiredTargets)
        {
            return destroyedTargets >= requiredTargets;
        }

        // Every group has to reach its own requirement; a group that needs 0 is always met.
        for (int i = 0; i < destructibles.Length; i++)
        {
            if (groupDestroyedTargets[i] < GetRequiredTargets(i))
            {
                return false;
            }
        }
        return true;
    }

    private void CheckTargets()
    {
        // _active also keeps a stopped condition from succeeding.
        if (_active && TargetsDestroyed())
        {
            // Unsubscribed first so later kills cannot raise success again.
            EventManager.OnEnemyKilled -= OnTargetKilled;

            GlobalConditionSuccess?.Invoke();
            ConditionSuccess?.Invoke();
        }
    }

    /// <summary>
    /// One line per group with separate requirements, otherwise one line for all.
    /// </summary>
    public override int GetConditionAmount()
    {
        return useSeperateRequiredTargets ? destructibles.Length : 1;
    }

    public override List<string> GetPrefixes()
    {
        List<string> prefixes = new List<string>();

        for (int i = 0; i < GetConditionAmount(); i++)
        {
            string groupPrefix = string.Empty;

            // Label order: localised group ID, then the raw description, then the generic destroy
            // text.
            if (i < destructibles.Length && !string.IsNullOrEmpty(destructibles[i].LocalisedID))
            {
                groupPrefix = I2.Loc.ScriptLocalization.Get(destructibles[i].LocalisedID) + " ";
            }
            if (i < destructibles.Length && !string.IsNullOrEmpty(destructibles[i].Description) && string.IsNullOrEmpty(groupPrefix))
            {
                groupPrefix = destructibles[i].Description + " ";
            }
            if (string.IsNullOrEmpty(groupPrefix))
            {
                groupPrefix = I2.Loc.ScriptLocalization.Get("Objectives/Destroy Text") + " ";
            }

            prefixes.Add(groupPrefix);
        }

        return prefixes;
    }

    public override List<string> GetSuffix()
    {
        List<string> suffix = new List<string>();

        for (int i = 0; i < GetConditionAmount(); i++)
        {
            // In the shared mode the single line shows the total against requiredTargets.
            uint required = useSeperateRequiredTargets ? GetRequiredTargets(i) : requiredTargets;
            uint destroyed = useSeperateRequiredTargets ? groupDestroyedTargets[i] : destroyedTargets;

            // Orange while short of the requirement, green once it is met; a requirement of 0
            // shows a green 0/0.
            string color = destroyed < required ? "<color=orange>" : "<color=green>";
            // Capped, so 7 destroyed of 5 reads 5/5.
            suffix.Add(color + Mathf.Min(destroyed, required) + "/" + required + "</color>");
        }

        return suffix;
    }
}
