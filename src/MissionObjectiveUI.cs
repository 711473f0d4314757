/*
 * Shows the current mission objectives as lines of UI text, taken from a reusable pool of text
 * objects that is hidden and rewound before each redraw. When a new objective begins, it looks up
 * the Mission, or failing that the SpecialMission, and builds one Objective entry per condition.
 * Each entry gets as many pooled lines as its condition asks for, plus a callback so the condition
 * can refresh its own lines by index. A wave start replaces everything with a single endless-wave
 * line.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class MissionObjectiveUI : MonoBehaviour
{
    public Text ObjectiveText;

    public GameObject ObjectiveTextPrefab;

    public float DistanceTweak;

    protected Mission _mission;

    protected SpecialMission _specialMission;

    protected Transform _player;

    protected List<Text> _objective = new List<Text>();

    protected int _textIndex;

    private List<Objective> objectives = new List<Objective>();

    /// <summary>
    /// Subscribes to static events, and OnDestroy removes the same handlers so the static events
    /// stop calling into a destroyed component. A subclass that overrides Awake must call this base
    /// version, or these events are never subscribed.
    /// </summary>
    protected virtual void Awake()
    {
        MissionEvents.OnNewObjectiveBegin += MissionEvents_OnNewObjectiveBegin;
        EventManager.OnRegisterPlayer += OnRegisterPlayer;
        EventManager.OnWaveStart += EventManager_OnWaveStart;
    }

    protected void OnDestroy()
    {
        MissionEvents.OnNewObjectiveBegin -= MissionEvents_OnNewObjectiveBegin;
        EventManager.OnRegisterPlayer -= OnRegisterPlayer;
        EventManager.OnWaveStart -= EventManager_OnWaveStart;
    }

    protected void OnRegisterPlayer(Transform trans)
    {
        _player = trans;
    }

    private void EventManager_OnWaveStart(int index)
    {
        EndlessWave(index);
    }

    protected Text GetTextField()
    {
        Text textField = GetTextField(_textIndex);
        _textIndex++;
        return textField;
    }

    /// <summary>
    /// Reactivates the pooled Text at index if one exists. Otherwise it instantiates the prefab
    /// under this transform and appends it, so the pool only grows and never shrinks.
    /// </summary>
    protected Text GetTextField(int index)
    {
        Text text;
        if (index < _objective.Count)
        {
            text = _objective[index];
            text.gameObject.SetActive(true);
        }
        else
        {
            GameObject textObject = Object.Instantiate(ObjectiveTextPrefab, transform);
            textObject.transform.position = Vector3.zero;
            textObject.transform.localScale = Vector3.one;
            text = textObject.GetComponent<Text>();
            _objective.Add(text);
        }
        return text;
    }

    /// <summary>
    /// Hides every pooled line, skipping entries that have been destroyed, and rewinds _textIndex
    /// so the next GetTextField call starts again from the first line. Lines are hidden rather than
    /// destroyed so they can be reused.
    /// </summary>
    protected void TurnOffAllTextField()
    {
        foreach (Text textField in _objective)
        {
            if (textField != null)
            {
                textField.gameObject.SetActive(false);
            }
        }
        _textIndex = 0;
    }

    private void MissionEvents_OnNewObjectiveBegin()
    {
        OnObjectiveBegin();
    }

    /// <summary>
    /// Each mission type is searched for only while its cached reference is null. Whenever a
    /// Mission exists it wins, and the SpecialMission is read only when there is none.
    /// </summary>
    protected virtual void OnObjectiveBegin()
    {
        if (_mission == null)
        {
            _mission = Object.FindObjectOfType<Mission>();
        }

        if (_specialMission == null)
        {
            _specialMission = Object.FindObjectOfType<SpecialMission>();
        }

        TurnOffAllTextField();
        List<ObjectiveConditionData> conditionData;
        if (_mission != null)
        {
            conditionData = _mission.CurrentMissionObjective.ObjectiveConditionData;
        }
        else
        {
            conditionData = _specialMission.CurrentMissionObjective.ObjectiveConditionData;
        }
        if (ObjectiveText != null)
        {
            if (_mission != null)
            {
                // The header counts from one: CurrentObjectiveIndex 0 with TotalObjectives 3 reads
                // as the localized label followed by "1/3".
                ObjectiveText.text = ScriptLocalization.Get("Objectives/Objectives Text") + " " + (_mission.CurrentObjectiveIndex + 1) + "/" + _mission.TotalObjectives;
            }
            else
            {
                ObjectiveText.text = ScriptLocalization.Get("Objectives/Objectives Text") + " " + (_specialMission.CurrentObjectiveIndex + 1) + "/" + _specialMission.TotalObjectives;
            }
        }
        objectives.Clear();
        // objectiveConditions is read with the same index as ObjectiveConditionData, so the two
        // lists are expected to line up entry for entry.
        for (int i = 0; i < conditionData.Count; i++)
        {
            Objective objective = new Objective();
            objective.texts = new List<Text>();
            if (_mission != null)
            {
                objective.condition = _mission.CurrentMissionObjective.objectiveConditions[i];
            }
            else
            {
                objective.condition = _specialMission.CurrentMissionObjective.objectiveConditions[i];
            }

            // The condition stores i and passes it back to OnConditionUpdated, which is how a
            // later change finds this entry in objectives.
            objective.condition.SetConditionUpdatedCallback(OnConditionUpdated, i);
            objective.amount = objective.condition.GetConditionAmount();
            // A condition reporting an amount of 2 takes two consecutive pooled lines, one per
            // prefix/suffix pair.
            for (int j = 0; j < objective.amount; j++)
            {
                objective.texts.Add(GetTextField());
            }
            objective.prefix = objective.condition.GetPrefixes();
            objectives.Add(objective);
            // Runs after the Add so that objectives[i] exists, giving the lines their first text.
            OnConditionUpdated(i);
        }
    }

    /// <summary>
    /// Rewrites each line as prefix plus suffix; a missing prefix or suffix reads as empty.
    /// </summary>
    private void OnConditionUpdated(int index)
    {
        // Suffixes are fetched fresh on each call, while prefixes were captured once when the
        // objective began. For example, prefixes ["Kills: "] and suffixes ["3/5"] with amount 2
        // give "Kills: 3/5" and an empty second line.
        Objective objective = objectives[index];
        List<string> suffix = objective.condition.GetSuffix();
        for (int i = 0; i < objective.amount; i++)
        {
            objective.texts[i].text = (i < objective.prefix.Count ? objective.prefix[i] : string.Empty) + (i < suffix.Count ? suffix[i] : string.Empty);
        }
    }

    /// <summary>
    /// Replaces all lines with one line: the localized endless-objective label, a space, then the
    /// wave index, e.g. the label then "4" for wave 4.
    /// </summary>
    private void EndlessWave(int index)
    {
        TurnOffAllTextField();
        Text textField = GetTextField();
        textField.text = ScriptLocalization.Get("Objectives/Endless Objective") + " " + index;
    }

    private void DestroyTargets(int index)
    {
        TurnOffAllTextField();
        ObjectiveCondition objectiveCondition;
        if (_mission != null)
        {
            objectiveCondition = _mission.CurrentMissionObjective.objectiveConditions[index];
        }
        else
        {
            objectiveCondition = _specialMission.CurrentMissionObjective.objectiveConditions[index];
        }

        DestroyTargetsCondition destroyTargetsCondition = (DestroyTargetsCondition)objectiveCondition;
        for (int i = 0; i < destroyTargetsCondition.destructibles.Length; i++)
        {
            MissionDestructibles missionDestructibles = destroyTargetsCondition.destructibles[i];
            Text textField = GetTextField();
            // An empty Description falls back to a fixed English label rather than a localized
            // one.
            string text = ((missionDestructibles.Description != string.Empty) ? (missionDestructibles.Description + ": ") : "Destroy the targets: ");
            uint required = destroyTargetsCondition.requiredTargets;
            // Per-group required counts apply only when the flag is set and the group has an
            // entry; otherwise the shared requiredTargets is used.
            if (destroyTargetsCondition.useSeperateRequiredTargets && i < destroyTargetsCondition.groupRequiredTargets.Length)
            {
                required = destroyTargetsCondition.groupRequiredTargets[i];
            }
            uint destroyed = (destroyTargetsCondition.useSeperateRequiredTargets ? destroyTargetsCondition.groupDestroyedTargets[i] : destroyTargetsCondition.destroyedTargets);
            // Orange until the destroyed count reaches the required count, then green. The shown
            // count is capped, so 7 destroyed of 5 required reads "5/5" in green.
            string color = ((destroyed < required) ? "<color=orange>" : "<color=green>");
            textField.text = text + color + Mathf.Min(destroyed, required) + "/" + required + "</color>";
        }
    }

    private void ReachDestination(int index)
    {
        TurnOffAllTextField();
        ObjectiveCondition objectiveCondition;
        if (_mission != null)
        {
            objectiveCondition = _mission.CurrentMissionObjective.objectiveConditions[index];
        }
        else
        {
            objectiveCondition = _specialMission.CurrentMissionObjective.objectiveConditions[index];
        }

        ReachDestinationCondition reachDestinationCondition = (ReachDestinationCondition)objectiveCondition;
        Text textField = GetTextField();
        // A single localized reach-destination line.
        textField.text = ScriptLocalization.Get("Objectives/Reach Destination Objective");
    }

    private void ProtectTargets(int index)
    {
        TurnOffAllTextField();
        ObjectiveConditionData objectiveConditionData;
        ObjectiveCondition objectiveCondition;
        if (_mission != null)
        {
            objectiveConditionData = _mission.CurrentMissionObjective.ObjectiveConditionData[index];
            objectiveCondition = _mission.CurrentMissionObjective.objectiveConditions[index];
        }
        else
        {
            objectiveConditionData = _specialMission.CurrentMissionObjective.ObjectiveConditionData[index];
            objectiveCondition = _specialMission.CurrentMissionObjective.objectiveConditions[index];
        }

        ProtectTargetsCondition protectTargetsCondition = (ProtectTargetsCondition)objectiveCondition;
        // One line per destructible in the condition data, all showing the same alive/required
        // count from the ProtectTargetsCondition.
        for (int i = 0; i < objectiveConditionData.Destructibles.Length; i++)
        {
            MissionDestructibles missionDestructibles = objectiveConditionData.Destructibles[i];
            Text textField = GetTextField();
            string text = string.Empty;
            // Label precedence: the localized LocalisedID, else the raw Description, else the
            // generic localized protect text. With only Description "Convoy" and 2 of 3 alive, the
            // line reads "Convoy  <color=orange>2/3</color>".
            if (!string.IsNullOrEmpty(missionDestructibles.LocalisedID))
            {
                text = ScriptLocalization.Get(missionDestructibles.LocalisedID) + " ";
            }
            if (!string.IsNullOrEmpty(missionDestructibles.Description) && string.IsNullOrEmpty(text))
            {
                text = missionDestructibles.Description + " ";
            }
            if (string.IsNullOrEmpty(text))
            {
                text = ScriptLocalization.Get("Objectives/Protect Targets Objective");
            }
            textField.text = text + " <color=orange>" + protectTargetsCondition.aliveTargets + "/" + protectTargetsCondition.requiredAliveTargets + "</color>";
        }
    }

    private void TimeLimit(int index)
    {
        TurnOffAllTextField();
        ObjectiveCondition objectiveCondition;
        if (_mission != null)
        {
            objectiveCondition = _mission.CurrentMissionObjective.objectiveConditions[index];
        }
        else
        {
            objectiveCondition = _specialMission.CurrentMissionObjective.objectiveConditions[index];
        }

        TimeLimitCondition timeLimitCondition = (TimeLimitCondition)objectiveCondition;
        // Remaining seconds are truncated to whole seconds and added to the zero DateTime, so
        // Minute and Second yield mm:ss: 75.9 s becomes 75 s and shows "01:15".
        System.DateTime dateTime = default(System.DateTime);
        dateTime = dateTime.AddSeconds((long)timeLimitCondition.RemainingTime);
        Text textField = GetTextField();
        string text = ScriptLocalization.Get("Objectives/Time Limit Objective");
        // Below 15 seconds the time is red; otherwise it is orange.
        if (timeLimitCondition.RemainingTime < 15f)
        {
            textField.text = text + " <color=red>" + string.Format("{0:D2}:{1:D2}", dateTime.Minute, dateTime.Second) + "</color>";
        }
        else
        {
            textField.text = text + " <color=orange>" + string.Format("{0:D2}:{1:D2}", dateTime.Minute, dateTime.Second) + "</color>";
        }
    }

    /// <summary>
    /// Does not clear existing lines first, so its line follows whatever is already shown. The
    /// description key is written as it stands, without localization lookup.
    /// </summary>
    private void EnableGameObjects(int index)
    {
        ObjectiveCondition objectiveCondition;
        if (_mission != null)
        {
            objectiveCondition = _mission.CurrentMissionObjective.objectiveConditions[index];
        }
        else
        {
            objectiveCondition = _specialMission.CurrentMissionObjective.objectiveConditions[index];
        }

        EnableGameObjectsCondition enableGameObjectsCondition = (EnableGameObjectsCondition)objectiveCondition;
        Text textField = GetTextField();
        textField.text = enableGameObjectsCondition.ObjectiveDescriptionKey;
    }

    /// <summary>
    /// Per-condition display state: the pooled lines it owns (amount of them), the prefixes
    /// captured at objective start, and the condition that supplies suffixes.
    /// </summary>
    public class Objective
    {
        public List<Text> texts;

        public List<string> prefix;

        public int amount;

        public ObjectiveCondition condition;
    }
}
