/*
 * Asset holding one mission's text, reward amounts per difficulty tier, localisation IDs and enemy
 * difficulty modifiers. Mission reads the modifiers and rewards. GetReward and HasDifficulty map 0
 * to easy and 1 to medium, and any other value, including negative ones, falls through to hard.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Mission", menuName = "Warships/Missions", order = 1)][System.Serializable]
public class MissionDataObject : ScriptableObject
{
    [System.Serializable]
    public class Difficulty
    {
        public DifficultyType Type;
        [Tooltip("This is per tier of difficulty and will used to multiply the damage/health of enemies")]
        public float BaseDifficultyModifier;
        [Tooltip("The index of the ship that will receive a x1.0 enemy stats modifier")]
        public int TargetShip;
        [Tooltip("The amount added to the modifier per index difference lower than 0 with the target ship")]
        public float IncreasePerLowerShip;
        [Tooltip("The amount added to the modifier per index difference higher than 0 with the target ship")]
        public float IncreasePerHigherShip;
    }

    [Header("Mission Info")]
    public string Title;
    public string SubTitle;
    [TextArea]
    public string Description;

    [Header("Rewards")]
    public int EasyMoneyReward;
    public int EasyGoldReward;
    public int MediumMoneyReward;
    public int MediumGoldReward;
    public int HardMoneyReward;
    public int HardGoldReward;

    [Header("Localisation")]
    public string TitleLocalisationID;
    public string DescriptionLocalisationID;

    [Header("Difficulty")]
    public List<Difficulty> DifficultyModifiers = new List<Difficulty>(3);

    /// <summary>
    /// 0 -> Easy
    /// 1 -> Normal
    /// 2 -> Hard
    /// </summary>
    public void GetReward(int difficulty, out int soft, out int hard)
    {
        // For example, difficulty 5 or -1 returns the hard pair.
        switch (difficulty)
        {
             case 0:
                soft = EasyMoneyReward;
                hard = EasyGoldReward;
                break;
            case 1:
                soft = MediumMoneyReward;
                hard = MediumGoldReward;
                break;
            default:
                soft = HardMoneyReward;
                hard = HardGoldReward;
                break;
        }
    }

    /// <summary>
    /// A tier counts as available only when both its rewards are non-negative, so a negative amount
    /// marks the tier as missing.
    /// </summary>
    public bool HasDifficulty(int difficulty)
    {
        switch (difficulty)
        {
            case 0:
                return EasyMoneyReward >= 0 && EasyGoldReward >= 0;
            case 1:
                return MediumMoneyReward >= 0 && MediumGoldReward >= 0;
            default:
                return HardMoneyReward >= 0 && HardGoldReward >= 0;
        }
    }
}
