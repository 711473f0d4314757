/*
 * Keeps a list of condition data, and on Begin turns each entry into a concrete condition chosen
 * by its ConditionType, then marks the objective active. Begin only builds the conditions and does
 * not start any of them. Calling Begin again rebuilds the whole array from the current data.
 */
using System.Collections.Generic;

[System.Serializable]
public class GlobalMissionObjective : MissionObjective
{
    public GlobalMissionObjective(List<ObjectiveConditionData> _globalConditions)
    {
        // Stores the list reference, so later changes to that list are seen by Begin.
        ObjectiveConditionData = _globalConditions;
    }

    public void Begin()
    {
        // The array matches the data count; a ConditionType outside the switch leaves its entry
        // null.
        objectiveConditions = new ObjectiveCondition[ObjectiveConditionData.Count];

        for (int i = 0; i < ObjectiveConditionData.Count; i++)
        {
            switch (ObjectiveConditionData[i].ConditionType)
            {
                case ConditionType.DestroyTargets:
                    // Targets, the required count and both grouping settings are passed through
                    // unchanged.
                    objectiveConditions[i] = new DestroyTargetsCondition(ObjectiveConditionData[i].Destructibles, ObjectiveConditionData[i].RequiredTargets, ObjectiveConditionData[i].UseSeperateRequiredTargets, ObjectiveConditionData[i].GroupRequiredTargets);
                    break;
                case ConditionType.ReachDestination:
                    objectiveConditions[i] = new ReachDestinationCondition(ObjectiveConditionData[i].Destination);
                    break;
                case ConditionType.ProtectTargets:
                    objectiveConditions[i] = new ProtectTargetsCondition(ObjectiveConditionData[i].Destructibles, ObjectiveConditionData[i].RequiredTargets);
                    break;
                case ConditionType.TimeLimit:
                    // The time limit travels with its SuccessOnZero flag.
                    objectiveConditions[i] = new TimeLimitCondition(ObjectiveConditionData[i].TimeLimit, ObjectiveConditionData[i].SuccessOnZero);
                    break;
                case ConditionType.EnableGameObjects:
                    objectiveConditions[i] = new EnableGameObjectsCondition(ObjectiveConditionData[i].EnableGameObjects, ObjectiveConditionData[i].ObjectiveDescriptionKey);
                    break;
            }
        }

        active = true;
    }
}
