/*
 * Fills the mission-select panel texts. On enable it subscribes to campaign, mission and
 * special-mission selection events and at once shows the first campaign. Choosing a campaign sets
 * the episode title and shows that campaign's first mission. Missions and special missions follow
 * the same steps. The number label comes from a localized template with "%" replaced. Title and
 * description are localized when IDs are set and taken raw otherwise. The reward shown is for the
 * current difficulty, reduced when the mission was already completed at that difficulty.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.Collections.Generic;

public class MissionDescriptions : MonoBehaviour
{
	private Localize localise;

	[System.Serializable]
	public class MissionReward
	{
		public int moneyReward;
		public int goldReward;
	}

	[System.Serializable]
	public class missiondata
	{
		public string missionNumber;
		public string missionTitle;
		[TextArea]
		public string description;
		[TextArea]
		public string missionOverview;
		public MissionReward Normal;
		public MissionReward Hard;
		public MissionReward Veteran;
	} 

    [SerializeField]
    public Components DescriptionComponents;

	[SerializeField]
	public List<string> episodeTitlesData = new List<string>();

	private void OnEnable(){
        EventManager.OnSetCampaign += EventManager_SetCampaign;
		EventManager.OnSetSpecialMission+=EventManager_SetSpecialMission;
        EventManager.OnSetMission += EventManager_SetMission;


		// Shows campaign 0 right away, so episodeTitlesData needs at least one entry.
		EventManager_SetCampaign(0);
	}

	private void OnDisable(){
        EventManager.OnSetCampaign -= EventManager_SetCampaign;
		EventManager.OnSetSpecialMission-=EventManager_SetSpecialMission;
        EventManager.OnSetMission -= EventManager_SetMission;
	}

	private void Awake(){
		localise = GetComponent<Localize>();
	}
	
	private void EventManager_SetMission(int mission)
	{
		// Assumes Database returns data for this number, since the fields below are read without a
		// null check.
		MissionDataObject missionData = Database.Instance.GetMission(mission);

        // For example, a localized template "Mission %" with mission 4 shows "Mission 4".
        DescriptionComponents.missionNumber.text = I2.Loc.ScriptLocalization.Get("Missions Screen/Mission Text").Replace("%", mission.ToString());

        // The fallback title is SubTitle, not Title.
        if (string.IsNullOrEmpty(missionData.TitleLocalisationID))
        {
            DescriptionComponents.missionTitle.text = missionData.SubTitle;
        }
        else
        {
            DescriptionComponents.missionTitle.text = I2.Loc.ScriptLocalization.Get(missionData.TitleLocalisationID);
        }

        if (string.IsNullOrEmpty(missionData.DescriptionLocalisationID))
        {
            DescriptionComponents.missionDescription.text = missionData.Description;
        }
        else
        {
            DescriptionComponents.missionDescription.text = I2.Loc.ScriptLocalization.Get(missionData.DescriptionLocalisationID);
        }

        DescriptionComponents.missionOverview.text = string.Empty;

        int soft, hard;
        missionData.GetReward(LoadInScenes.Instance.Difficulty, out soft, out hard);

	    // A repeat pays half the soft reward, using integer division, and no hard reward. For
	    // example, 151 soft and 10 hard become 75 and 0.
	    if (LevelManager.IsLevelCompleted(mission, LoadInScenes.Instance.Difficulty))
	    {
	        soft = soft/2;
	        hard = 0;
	    }


        DescriptionComponents.gold.text = hard.ToString();
		DescriptionComponents.money.text = soft.ToString();
	}

	private void EventManager_SetSpecialMission(int specialMission)
	{
	    // Same steps as EventManager_SetMission, but with special-mission data and its own
	    // completion check.
	    SpecialMissionDataObject missionData = Database.Instance.GetSpecialMission(specialMission);

        DescriptionComponents.missionNumber.text = I2.Loc.ScriptLocalization.Get("Missions Screen/Mission Text").Replace("%", specialMission.ToString());
	    
        if (string.IsNullOrEmpty(missionData.TitleLocalisationID))
        {
            DescriptionComponents.missionTitle.text = missionData.SubTitle;
        }
        else
        {
            DescriptionComponents.missionTitle.text = I2.Loc.ScriptLocalization.Get(missionData.TitleLocalisationID);
        }

        if (string.IsNullOrEmpty(missionData.DescriptionLocalisationID))
        {
            DescriptionComponents.missionDescription.text = missionData.Description;
        }
        else
        {
            DescriptionComponents.missionDescription.text = I2.Loc.ScriptLocalization.Get(missionData.DescriptionLocalisationID);
        }

        DescriptionComponents.missionOverview.text = string.Empty;
		
        int soft, hard;
        missionData.GetReward(LoadInScenes.Instance.Difficulty, out soft, out hard);

	    if (LevelManager.IsSpecialMissionCompleted(specialMission, LoadInScenes.Instance.Difficulty))
	    {
	        soft = soft / 2;
	        hard = 0;
	    }

        DescriptionComponents.gold.text = hard.ToString();
        DescriptionComponents.money.text = soft.ToString();
    }

	private void EventManager_SetCampaign(int campaignIndex)
	{
        // campaignIndex must be a valid index into episodeTitlesData or this throws.
        DescriptionComponents.episodeTitle.text = this.episodeTitlesData[campaignIndex];

		// Each campaign opens on its first mission number, as LevelManager sets it.
		switch (campaignIndex+1)
		{
			// Indexes 0 to 6 map to campaigns 1 to 7. Any other index updates only the episode
			// title and leaves the previous mission details on screen.
			case 1:
                EventManager_SetMission(1);
				break;
			case 2:
				EventManager_SetMission(4);
				break;
			case 3:
				EventManager_SetMission(11);
				break;
			case 4:
				EventManager_SetMission(18);
				break;
			case 5:
                EventManager_SetMission(25);
				break;
			case 6:
				EventManager_SetMission(29);
				break;
			case 7:
				EventManager_SetMission(36);
				break;
		}
	}

    [System.Serializable]
    public class Components
    {
        public Text episodeTitle;
        public Text missionNumber;
        public Text missionTitle;
        public Text missionDescription;
        public Text missionOverview;
        public Text gold;
        public Text money;
    }
}
