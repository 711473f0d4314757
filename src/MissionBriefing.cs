/*
 * Fills the briefing screen for the mission number stored in a static field by SetMissionLevel. On
 * enable, the static number is copied to the instance and the texts are set. Mission numbers start
 * at 1 and index the lists at number - 1, with 0 meaning not set. When the static loadToMenu flag
 * is true, placeholder menu text is shown with the hint instead.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;

public class MissionBriefing : MonoBehaviour
{

	[SerializeField]
	private List<DialogueData> briefing;
	[SerializeField]
	private List<MissionDataObjective> missionData;
	public Text briefingText;
    private int currentMission;
	public static int staticCurrentMission;
    private static bool loadToMenu;

	public GameObject hint;
	
	public Text missionName;
	public Text missionObjectives;

	public static void SetMissionLevel(int level)
    {
        // Also clears loadToMenu, so a chosen mission always shows its real briefing.
        MissionBriefing.loadToMenu = false; 
        MissionBriefing.staticCurrentMission = level;
    }
    private void OnEnable()
	{
		this.currentMission = MissionBriefing.staticCurrentMission;
		SetBriefing ();
	}

	private void SetBriefing()
	{
        if (this.currentMission == 0)
        {
            Debug.LogWarning("missionNumber not set, start from the startupscene to set this");
            return;
        }

        if (!loadToMenu){
			// For example, mission 3 reads missionData[2] and briefing[2]. A number beyond either
			// list throws.
			MissionDataObjective missionData = this.missionData[this.currentMission - 1];
			StringBuilder objectives = new StringBuilder ();
			// Only the first dialogue line of the briefing entry is shown.
			this.briefingText.text = this.briefing[this.currentMission - 1].Dialogue.Dialogues[0].Text;
			this.missionName.text = missionData.MissionName;

			for (int i = 0; i < missionData.Objectives.Length; i++) {
				// Each objective becomes its own "- " line, and empty entries are listed too.
				objectives.Append ("- " + missionData.Objectives [i] + System.Environment.NewLine);

			}

			this.missionObjectives.text = objectives.ToString ();
			this.hint.SetActive (false);
		} else{
			this.briefingText.text = "going to the menu";
			this.missionName.text = "going to menu";
			this.missionObjectives.text = string.Empty;
			this.hint.SetActive (true);
		}
    }
}
