/*
 * Runs a mission as an ordered list of objectives plus one global objective built from
 * GlobalConditions. Start registers the mission's localized title, description and rewards, then
 * begins the global objective and the first objective. Update ticks the current objective and the
 * global objective while the mission is active. Success events from an objective unhook it and
 * start the next one, or complete the mission after the last. Failure events, player death and
 * external fail requests end the mission. Whenever difficulty is requested, it returns an enemy
 * stat multiplier.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Mission : MonoBehaviour {
	/// <summary>
	/// Invoked after every objective success, including the final one that completes the mission.
	/// </summary>
	public Action ObjectiveSuccess;
	[SerializeField]
	protected MissionDataObject Data;


	private GlobalMissionObjective globalObjective;
	/// <summary>
	/// True from the end of Start until completion or failure. It gates Update, failure handling
	/// and forced completion.
	/// </summary>
	private bool active;
	
	[Serializable]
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

		public MissionReward GetDifficultyReward(int difficulty)
		{
			switch (difficulty)
			{
				case 0:
					return EasyReward;
				case 1:
					return NormalReward;
				case 2:
					return HardReward;
			}
			// A difficulty outside 0 to 2 yields an empty, zero-valued reward.
			return new MissionReward();
		}
	}
	
	[SerializeField] protected uint MissionNumber = 1;
	[SerializeField] protected List<MissionObjective> Objectives = new List<MissionObjective>();
	[SerializeField] protected List<ObjectiveConditionData> GlobalConditions = new List<ObjectiveConditionData>();

    public int CurrentObjectiveIndex { get; protected set; }

    public MissionObjective CurrentMissionObjective
    {
        get
        {
            // Returns null once the index has moved past the last objective, which happens after
            // mission completion.
            if (CurrentObjectiveIndex < Objectives.Count)
                return Objectives[CurrentObjectiveIndex];
            return null;
        }
    }

    public int TotalObjectives
    {
        get { return Objectives == null ? 0 : Objectives.Count; }
    }

    public int GetMissionNumber
    {
        get { return (int)MissionNumber; }
    }

	void OnEnable()
	{
		// Player death goes to the same handler as an external failure request.
		EventManager.OnPlayerKilled+=MissionEvents_OnExternalFailMission;
		MissionEvents.OnExternalFailMission += MissionEvents_OnExternalFailMission;
		MissionEvents.OnExternalCompleteMission += MissionEvents_OnCompleteMission;
		EventManager.OnRequestDifficulty+=EventManager_OnRequestDifficulty;
	}

	void OnDisable()
	{
		EventManager.OnPlayerKilled-=MissionEvents_OnExternalFailMission;
		MissionEvents.OnExternalFailMission -= MissionEvents_OnExternalFailMission;
		MissionEvents.OnExternalCompleteMission -= MissionEvents_OnCompleteMission;
		EventManager.OnRequestDifficulty-=EventManager_OnRequestDifficulty;

	}

	void MissionEvents_OnExternalFailMission ()
	{
		OnObjectiveFail ();
	}

	void MissionEvents_OnCompleteMission ()
	{
		// Succeeds objectives one after another until the last one clears active. If the mission
		// is already inactive, nothing happens.
		while(active)
		{
			OnObjectiveSuccess();
		}
	}

	float EventManager_OnRequestDifficulty ()
	{
		float modifier = 1.0f;
		int difficulty = WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty;
		// When there is no modifier entry for the difficulty, the multiplier stays 1.0. For
		// example, with base 0.2, target ship 3, current ship 1 and IncreasePerLowerShip 0.1, the
		// offset is -2 and the result is 1 + 0.2 + 0.2 = 1.4. The result is never below 0.5.
		if(Data.DifficultyModifiers.Count > difficulty)
		{
			MissionDataObject.Difficulty diffData = Data.DifficultyModifiers[difficulty];
			modifier += diffData.BaseDifficultyModifier;
			int shipOffset = WelbeVel.Singleton<Account>.Instance.CurrentShipIndex - diffData.TargetShip;
			if (shipOffset < 0)
			{
				modifier += diffData.IncreasePerLowerShip*(Mathf.Abs(shipOffset));
			}
			else
			{
				modifier += diffData.IncreasePerHigherShip*shipOffset;
			}

			modifier = Mathf.Max(modifier,0.5f);
			
		}
		return modifier;
	}
	
	// Use this for initialization
	void Start ()
	{
		string title;
		if(string.IsNullOrEmpty(Data.TitleLocalisationID))
		{
			title = Data.SubTitle;
		}
		else
		{
			title = I2.Loc.ScriptLocalization.Get(Data.TitleLocalisationID);
		}

		string description;
		if (string.IsNullOrEmpty(Data.DescriptionLocalisationID))
		{
			description = Data.Description;
		}
		else
		{
			description = I2.Loc.ScriptLocalization.Get(Data.DescriptionLocalisationID);
		}
		
		MissionEvents.RegisterMissionData(new MissionData(title, description, MissionNumber, new MissionReward(Data.EasyMoneyReward,Data.EasyGoldReward),
			new MissionReward(Data.MediumMoneyReward,Data.MediumGoldReward), new MissionReward(Data.HardMoneyReward,Data.HardGoldReward)));
        // The global objective is begun before the first objective, because Begin receives it by
        // ref. active only becomes true after both have begun.
        CurrentObjectiveIndex = 0;
		globalObjective = new GlobalMissionObjective (GlobalConditions);
		globalObjective.Begin ();
		StartCurrentObjective();
		active = true;
		MissionEvents.MissionBegin ();
	}

	// Update is called once per frame
	void Update ()
	{
	    if (!active)
	        return;

        // Objectives must be non-empty, because the index is used without a bounds check.
        Objectives[CurrentObjectiveIndex].UpdateObjective();
        globalObjective.UpdateObjective ();
	}

	private void StartCurrentObjective()
	{
        Objectives[CurrentObjectiveIndex].Begin(ref globalObjective);
        Objectives[CurrentObjectiveIndex].ObjectiveSuccess += OnObjectiveSuccess;
	    Objectives[CurrentObjectiveIndex].ObjectiveFail += OnObjectiveFail;
    }

	private void OnObjectiveSuccess()
	{
		// Handlers are removed before the index moves, so they come off the finished objective and
		// not the next one.
		Objectives[CurrentObjectiveIndex].ObjectiveSuccess -= OnObjectiveSuccess;
		Objectives[CurrentObjectiveIndex].ObjectiveFail -= OnObjectiveFail;
		CurrentObjectiveIndex++;

		if (CurrentObjectiveIndex < Objectives.Count)
        {
            // The log shows the already-incremented index, so the first completion logs 1.
            Debug.Log("OBJECTIVE " + CurrentObjectiveIndex + " COMPLETE");
            MissionEvents.ObjectiveComplete();
            StartCurrentObjective();
        }
        else
        {
			Debug.Log("MISSION COMPLETE");
			active = false;
			MissionEvents.MissionComplete();
        }
		if(ObjectiveSuccess!=null)
			ObjectiveSuccess();
	}

	private void OnObjectiveFail()
	{
		// A failure after the mission has completed or already failed is ignored.
		if (!active)
			return;
		Objectives[CurrentObjectiveIndex].ObjectiveSuccess -= OnObjectiveSuccess;
		Objectives[CurrentObjectiveIndex].ObjectiveFail -= OnObjectiveFail;
		Debug.Log("MISSION FAIL");
		MissionEvents.MissionFail ();
		active = false;
	}


	/// <summary>
	/// Collects global condition tags first, then each objective's tags in order. Duplicates are
	/// kept.
	/// </summary>
	public string[] GetSpawnerTags()
	{
	    List<string> spawnerTags = new List<string>();
		for (int s =0; s < GlobalConditions.Count; s++)
		{
			spawnerTags.Add(GlobalConditions[s].SpawnerTag);
		}

        for (int i = 0; i < Objectives.Count; i++)
		{
			for (int j = 0; j < Objectives[i].ObjectiveConditionData.Count; j++)
			{
				spawnerTags.Add(Objectives[i].ObjectiveConditionData[j].SpawnerTag);
			}
		}

	    return spawnerTags.ToArray();
	}
}
