/*
 * Asset holding a mission's display name and objective lines for the briefing screen.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MissionObjective", menuName = "Warships/MissionObjective", order = 1)][System.Serializable]
public class MissionDataObjective : ScriptableObject
{
    public string MissionName;
    public string[] Objectives = new string[3];
}
