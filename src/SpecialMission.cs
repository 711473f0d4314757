/*
 * Runs a mission as an ordered list of objectives plus one global objective built from
 * GlobalConditions, advancing CurrentObjectiveIndex each time an objective reports success. Start
 * publishes the title, description and per-difficulty rewards through
 * MissionEvents.RegisterSpecialMissionData, begins the global objective, begins objective 0 and
 * then sets active. While active, Update ticks the current objective and the global objective
 * every frame. The mission subscribes to an objective only while it is current, and removes its
 * success and fail handlers before the index moves or the mission fails. The component also
 * answers difficulty requests with an enemy damage multiplier, and it completes or fails the whole
 * mission on outside events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

public class SpecialMission : MonoBehaviour
{
    /// <summary>
    /// Raised after every objective success, including the last one, once the index has already
    /// moved on.
    /// </summary>
    public Action ObjectiveSuccess;

    [SerializeField] protected SpecialMissionDataObject Data;

    /// <summary> Mission Number for display purposes </summary>
    [SerializeField] protected uint MissionNumber = 1;

    [SerializeField] protected List<MissionObjective> Objectives = new List<MissionObjective>();

    /// <summary>
    /// Conditions for the global objective that runs beside every objective; their spawner tags
    /// come first in GetSpawnerTags.
    /// </summary>
    [SerializeField] protected List<ObjectiveConditionData> GlobalConditions = new List<ObjectiveConditionData>();

    /// <summary> The current Objective the user is on </summary>
    public int CurrentObjectiveIndex { get; protected set; }

    /// <summary> The mission Objective in the Objectives list for <see cref="CurrentObjectiveIndex"/> </summary>
    public MissionObjective CurrentMissionObjective
    {
        get
        {
            // Gives null once the index has passed the last objective, which happens after the
            // final success.
            if (CurrentObjectiveIndex < Objectives.Count)
                return Objectives[CurrentObjectiveIndex];

            return null;
        }
    }

    /// <summary>
    /// Counts zero when the list is null.
    /// </summary>
    public int TotalObjectives => Objectives?.Count ?? 0;

    public int GetMissionNumber => (int)MissionNumber;

    /// <summary>
    /// Pair of currency amounts; the parameterless constructor leaves both at zero and serves as
    /// the fallback reward.
    /// </summary>
    [System.Serializable]
    public class MissionReward
    {
        [SerializeField] public int SoftCurrencyReward;
        [SerializeField] public int HardCurrencyReward;

        public MissionReward()
        {
        }

        public MissionReward(int soft, int hard)
        {
            SoftCurrencyReward = soft;
            HardCurrencyReward = hard;
        }
    }

    public class MissionData
    {
        public readonly string MissionTitle;
        public readonly string MissionDescription;
        public readonly uint MissionNumber;

        public readonly MissionReward EasyReward;
        public readonly MissionReward NormalReward;
        public readonly MissionReward HardReward;

        public MissionData(string missionTitle, string missionDescription, uint missionNumber, MissionReward easyReward, MissionReward normalReward, MissionReward hardReward)
        {
            MissionTitle = missionTitle;
            MissionDescription = missionDescription;
            MissionNumber = missionNumber;

            EasyReward = easyReward;
            NormalReward = normalReward;
            HardReward = hardReward;
        }

        /// <summary>
        /// Maps 0, 1 and 2 to easy, normal and hard; any other value, including a negative one,
        /// gets a new reward of zero soft and zero hard currency.
        /// </summary>
        public MissionReward GetDifficultyReward(int difficulty)
        {
            switch(difficulty)
            {
                case 0: return EasyReward;
                case 1: return NormalReward;
                case 2: return HardReward;
                default: return new MissionReward();
            }
        }
    }

    /// <summary>
    /// Created in Start from GlobalConditions and passed by reference to each objective as it
    /// begins.
    /// </summary>
    private GlobalMissionObjective globalObjective;

    // Keeps track of if the mission is running. Prevents update being run when not needed
    private bool active = false;

    void OnEnable()
    {
        // A player death counts as an outside failure and goes through the same handler.
        EventManager.OnPlayerKilled += MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalFailMission += MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalCompleteMission += MissionEvents_OnCompleteMission;
        EventManager.OnRequestDifficulty += EventManager_OnRequestDifficulty;
    }

    void OnDisable()
    {
        EventManager.OnPlayerKilled -= MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalFailMission -= MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalCompleteMission -= MissionEvents_OnCompleteMission;
        EventManager.OnRequestDifficulty -= EventManager_OnRequestDifficulty;
    }

    private void MissionEvents_OnExternalFailMission()
    {
        OnObjectiveFail();
    }

    /// <summary>
    /// Forces completion by reporting success over and over, each call advancing one objective,
    /// until the last success clears active; when the mission is not active nothing runs.
    /// </summary>
    private void MissionEvents_OnCompleteMission()
    {
        while (active)
        {
            OnObjectiveSuccess();
        }
    }

    /// <summary>
    /// Starts from 1, adds the difficulty's base modifier, then adds a per-ship amount for each
    /// index step between the player's ship and the target ship.
    /// </summary>
    private float EventManager_OnRequestDifficulty()
    {
        float damageMultiplier = 1;

        int difficulty = Singleton<LoadInScenes>.Instance.Difficulty;
        // A difficulty with no matching entry leaves the multiplier at 1.
        if(Data.DifficultyModifiers.Count > difficulty)
        {
            SpecialMissionDataObject.Difficulty data = Data.DifficultyModifiers[difficulty];

            damageMultiplier += data.BaseDifficultyModifier;

            // shipVal is how far the current ship index lies from the target ship; the target ship
            // itself adds nothing.
            int shipVal = Singleton<Account>.Instance.CurrentShipIndex - data.TargetShip;
            if (shipVal < 0)
                damageMultiplier += (data.IncreasePerLowerShip * Mathf.Abs(shipVal));
            else
                damageMultiplier += (data.IncreasePerHigherShip * shipVal);

            // Floor of 0.5: for example, base 0.2, target ship 2, current ship 0 and
            // IncreasePerLowerShip -0.4 give 1 + 0.2 - 0.8 = 0.4, which is raised to 0.5.
            damageMultiplier = Mathf.Max(damageMultiplier, 0.5f);
        }

        return damageMultiplier;
    }

    // Use this for initialization
    void Start()
    {
        // Register the mission info for the boss UI.
        string missionTitle;
        // An empty localisation ID falls back to the raw SubTitle text rather than Title.
        if (string.IsNullOrEmpty(Data.TitleLocalisationID))
            missionTitle = Data.SubTitle;
        else
            missionTitle = I2.Loc.ScriptLocalization.Get(Data.TitleLocalisationID);

        string missionDescription;
        if (string.IsNullOrEmpty(Data.DescriptionLocalisationID))
            missionDescription = Data.Description;
        else
            missionDescription = I2.Loc.ScriptLocalization.Get(Data.DescriptionLocalisationID);

        MissionEvents.RegisterSpecialMissionData(
            new MissionData(missionTitle, missionDescription, MissionNumber,
                            new MissionReward(Data.EasyMoneyReward, Data.EasyGoldReward),
                            new MissionReward(Data.MediumMoneyReward, Data.MediumGoldReward),
                            new MissionReward(Data.HardMoneyReward, Data.HardGoldReward)
                            )
        );

        // Value starts at 0 then moves along
        CurrentObjectiveIndex = 0;

        // The global objective must exist and have begun before the first objective starts,
        // because that objective receives it by reference.
        globalObjective = new GlobalMissionObjective(GlobalConditions);

        // Start the global objectives
        globalObjective.Begin();

        // start the objective
        StartCurrentObjective();

        // active is set only after the first objective has begun, so Update never ticks an
        // objective that has not started.
        active = true;

        MissionEvents.MissionBegin();
    }

    // Update is called once per frame
    void Update()
    {
        // Started all the objectives
        if (active)
        {
            // The index stays in range here because active is cleared at the moment the index
            // reaches Objectives.Count.
            Objectives[CurrentObjectiveIndex].UpdateObjective();
            globalObjective.UpdateObjective();
        }
    }

    /// <summary>
    /// Starts the current Objective and Adds the Listeners
    /// </summary>
    void StartCurrentObjective()
    {
        // Begins the next objective
        Objectives[CurrentObjectiveIndex].Begin(ref globalObjective);
        // These subscriptions are removed again in OnObjectiveSuccess or OnObjectiveFail, so an
        // objective's events reach the mission only while it is current.
        Objectives[CurrentObjectiveIndex].ObjectiveSuccess += OnObjectiveSuccess;
        Objectives[CurrentObjectiveIndex].ObjectiveFail += OnObjectiveFail;
    }

    void OnObjectiveSuccess()
    {
        // Handlers come off the finished objective before the index moves, since afterwards the
        // index points at the next one.
        Objectives[CurrentObjectiveIndex].ObjectiveSuccess -= OnObjectiveSuccess;
        Objectives[CurrentObjectiveIndex].ObjectiveFail -= OnObjectiveFail;

        // Check if there are more objectives
        CurrentObjectiveIndex++;
        // With three objectives, the first two successes log 1 and 2 and start the next objective;
        // the third success makes the index 3 and ends the mission.
        if (CurrentObjectiveIndex < Objectives.Count)
        {
            Debug.Log("OBJECTIVE " + CurrentObjectiveIndex + " COMPLETE");
            MissionEvents.ObjectiveComplete();

            // To starting the next Objective
            StartCurrentObjective();
        }
        else // Completed all objectives
        {
            Debug.Log("SPECIAL MISSION COMPLETE");
            active = false;
            MissionEvents.SpecialMissionComplete();
        }

        // Any added listeners for use
        if(ObjectiveSuccess != null)
            ObjectiveSuccess();
    }

    void OnObjectiveFail()
    {
        // Failures after completion or after an earlier failure are ignored.
        if (!active)
            return;
        // Remove all events from the current objective
        Objectives[CurrentObjectiveIndex].ObjectiveSuccess -= OnObjectiveSuccess;
        Objectives[CurrentObjectiveIndex].ObjectiveFail -= OnObjectiveFail;

        // Fail the mission
        Debug.Log("MISSION FAIL");
        MissionEvents.MissionFail();
        active = false;
    }

    /// <summary>
    /// Get a list of all spawner tags from objectives. global and their parents
    /// </summary>
    /// <returns>Tag list</returns>
    public string[] GetSpawnerTags()
    {
        // Global condition tags come first, then each objective's tags in list order; duplicates
        // and null tags are kept.
        List<string> tags = new List<string>();

        for (int i = 0; i < GlobalConditions.Count; ++i)
            tags.Add(GlobalConditions[i].SpawnerTag);

        for (int i = 0; i < Objectives.Count; ++i)
        {
            for(int j = 0; j < Objectives[i].ObjectiveConditionData.Count; ++j)
                tags.Add(Objectives[i].ObjectiveConditionData[j].SpawnerTag);
        }

        return tags.ToArray();
    }
}
