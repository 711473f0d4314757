/*
 * Turns a list of serialized condition settings into live ObjectiveCondition objects, and lets any
 * one condition that succeeds or fails decide the whole objective. Begin builds the conditions,
 * scaling destroy counts by difficulty and attaching to shared global conditions, and then starts
 * each one. UpdateObjective ticks the conditions each time it is called. Either handler unhooks
 * and stops every built condition before it raises ObjectiveSuccess or ObjectiveFail.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class MissionObjective
{
    public string ObjectiveDescription;
    [SerializeField]
    public List<ObjectiveConditionData> ObjectiveConditionData;

    public System.Action ObjectiveSuccess;
    public System.Action ObjectiveFail;

    /// <summary>
    /// Set once any condition is built; until then UpdateObjective does nothing.
    /// </summary>
    protected bool active;

    /// <summary>
    /// Null until Begin runs, so ObjectiveConditionCompleteCount needs Begin first. Its length
    /// matches ObjectiveConditionData, and slots for unhandled types, or those skipped by an early
    /// finish, stay null.
    /// </summary>
    public ObjectiveCondition[] objectiveConditions { get; protected set; }

    /// <summary>
    /// Counts the completed conditions; null slots and unfinished conditions are skipped.
    /// </summary>
    public int ObjectiveConditionCompleteCount()
    {
        int count = 0;

        foreach (ObjectiveCondition objCon in objectiveConditions)
        {
            if (objCon != null && objCon.Complete)
                count++;
        }

        return count;
    }

    public void Begin(ref GlobalMissionObjective globalObjective)
    {
        objectiveConditions = new ObjectiveCondition[ObjectiveConditionData.Count];

        float difficultyTargetMultiplier = 1;

        // Each difficulty step adds 25% to the destroy target: difficulty 2 gives 1.5, so 10
        // required targets become 15. The uint cast truncates, so 3 targets at difficulty 1 (3.75)
        // stay 3. Protect counts are not scaled.
        if (WelbeVel.Singleton<LoadInScenes>.Instance != null && WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty > 0)
        {
            difficultyTargetMultiplier += 0.25f * WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty;
        }

        for (int i = 0; i < ObjectiveConditionData.Count; i++)
        {
            bool alreadyComplete = false;

            switch (ObjectiveConditionData[i].ConditionType)
            {
                case ConditionType.DestroyTargets:
                    objectiveConditions[i] = new DestroyTargetsCondition(ObjectiveConditionData[i].Destructibles, (uint)(ObjectiveConditionData[i].RequiredTargets * difficultyTargetMultiplier), ObjectiveConditionData[i].UseSeperateRequiredTargets, ObjectiveConditionData[i].GroupRequiredTargets);
                    break;
                case ConditionType.ReachDestination:
                    objectiveConditions[i] = new ReachDestinationCondition(ObjectiveConditionData[i].Destination);
                    break;
                case ConditionType.ProtectTargets:
                    objectiveConditions[i] = new ProtectTargetsCondition(ObjectiveConditionData[i].Destructibles, ObjectiveConditionData[i].RequiredTargets);
                    break;
                case ConditionType.TimeLimit:
                    objectiveConditions[i] = new TimeLimitCondition(ObjectiveConditionData[i].TimeLimit, ObjectiveConditionData[i].SuccessOnZero);
                    break;
                case ConditionType.SubscribeToGlobal:
                    int index = ObjectiveConditionData[i].GlobalIndex;

                    if (index < 0)
                    {
                        throw new Exception("No Global Objective Condition selected!");
                    }

                    // Read before the shared condition is started, so a global condition that an
                    // earlier objective already finished ends this objective at once.
                    alreadyComplete = globalObjective.objectiveConditions[index].Complete;

                    // The global condition is shared through globalObjective and is started only
                    // if nothing has started it yet.
                    if (!globalObjective.objectiveConditions[index].Active)
                    {
                        globalObjective.objectiveConditions[index].Begin();
                    }

                    objectiveConditions[i] = new GlobalCondition(globalObjective.objectiveConditions[index]);
                    break;
                case ConditionType.EnableGameObjects:
                    objectiveConditions[i] = new EnableGameObjectsCondition(ObjectiveConditionData[i].EnableGameObjects, ObjectiveConditionData[i].ObjectiveDescriptionKey);
                    break;
                default:
                    break;
            }

            if (objectiveConditions[i] != null)
            {
                // Hooked before Begin, so an event raised while the condition starts still reaches
                // this objective.
                objectiveConditions[i].ConditionSuccess += OnConditionSuccess;
                objectiveConditions[i].ConditionFail += OnConditionFail;
                objectiveConditions[i].Begin();
                active = true;
                if(alreadyComplete)
                {
                    // Fires the success handler at once, which stops the conditions built so far;
                    // the later ones are not built.
                    objectiveConditions[i].ConditionSuccess();
                    break;
                }
            }
        }

        // Announced even when a finished global condition ended the loop early.
        MissionEvents.NewObjectiveBegin();
    }

    public void UpdateObjective()
    {
        if (active)
        {
            foreach (ObjectiveCondition objCon in objectiveConditions)
            {
                if (objCon != null)
                {
                    objCon.UpdateCondition();
                }
            }
        }
    }

    /// <summary>
    /// Unhooks and stops every built condition, skipping null slots, so the stopped conditions no
    /// longer call back, then forwards the success.
    /// </summary>
    protected void OnConditionSuccess()
    {
        for (int i = 0; i < ObjectiveConditionData.Count; i++)
        {
            if (objectiveConditions[i] != null)
            {
                objectiveConditions[i].ConditionSuccess -= OnConditionSuccess;
                objectiveConditions[i].ConditionFail -= OnConditionFail;
                objectiveConditions[i].Stop();
            }
        }

        if(ObjectiveSuccess != null)
        {
            ObjectiveSuccess();
        }
    }

    /// <summary>
    /// Mirrors OnConditionSuccess: one failed condition fails the whole objective.
    /// </summary>
    protected void OnConditionFail()
    {
        for (int i = 0; i < ObjectiveConditionData.Count; i++)
        {
            if (objectiveConditions[i] != null)
            {
                objectiveConditions[i].ConditionSuccess -= OnConditionSuccess;
                objectiveConditions[i].ConditionFail -= OnConditionFail;
                objectiveConditions[i].Stop();
            }
        }


        if (ObjectiveFail != null)
        {
            ObjectiveFail();
        }
    }
}
