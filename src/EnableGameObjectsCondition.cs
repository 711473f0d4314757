using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enables its objects when it begins, for example a spawner of the objective, and succeeds when
/// MissionEvents.ClearEnableGameObjectsCondition is called.
/// </summary>
public class EnableGameObjectsCondition : ObjectiveCondition
{
    private readonly GameObject[] enableGameObjects;
    private readonly string objectiveDescriptionKey;

    public string ObjectiveDescriptionKey
    {
        get { return objectiveDescriptionKey; }
    }

    public EnableGameObjectsCondition(GameObject[] _enableGameObjects, string _objectiveDescriptionKey)
    {
        enableGameObjects = _enableGameObjects ?? new GameObject[0];
        objectiveDescriptionKey = _objectiveDescriptionKey;
    }

    public override void Begin()
    {
        for (int i = 0; i < enableGameObjects.Length; i++)
        {
            if (enableGameObjects[i] != null)
            {
                enableGameObjects[i].SetActive(true);
            }
        }

        MissionEvents.OnClearEnableGameObjectsCondition += ConditionCleared;
        base.Begin();
    }

    public override void Stop()
    {
        MissionEvents.OnClearEnableGameObjectsCondition -= ConditionCleared;
        base.Stop();
    }

    private void ConditionCleared()
    {
        // Unsubscribes first so a second clear cannot raise success twice.
        MissionEvents.OnClearEnableGameObjectsCondition -= ConditionCleared;
        GlobalConditionSuccess?.Invoke();
        ConditionSuccess?.Invoke();
    }

    public override List<string> GetPrefixes()
    {
        List<string> prefixes = new List<string>();

        // A key that is no localisation term is shown as it is.
        string text = I2.Loc.ScriptLocalization.Get(objectiveDescriptionKey);
        prefixes.Add(string.IsNullOrEmpty(text) ? objectiveDescriptionKey : text);

        return prefixes;
    }

    public override List<string> GetSuffix()
    {
        List<string> suffix = new List<string>();

        // A single empty suffix keeps the suffix list the same shape as the prefixes.
        suffix.Add(string.Empty);
        return suffix;
    }
}
