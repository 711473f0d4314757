/*
 * Holds one special mission's authored settings as an asset: display text, easy, medium and hard
 * rewards in two currencies, localisation IDs, and per-difficulty enemy stat modifiers.
 * SpecialMission reads it in Start, and again when asked for a damage multiplier, indexing
 * DifficultyModifiers by the current difficulty number.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "SpecialMission", menuName = "Warships/SpecialMissions", order = 1)]
public class SpecialMissionDataObject : ScriptableObject
{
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

    /// <summary>
    /// Get the reward for a specific difficulty
    /// </summary>
    public void GetReward(int difficulty, out int soft, out int hard)
    {
        // Any difficulty other than 0 or 1, including a negative one, yields the hard rewards.
        if(difficulty == 0)
        {
            soft = EasyMoneyReward;
            hard = EasyGoldReward;
        }
        else if(difficulty == 1)
        {
            soft = MediumMoneyReward;
            hard = MediumGoldReward;
        }
        else
        {
            soft = HardMoneyReward;
            hard = HardGoldReward;
        }
    }

    public bool HasDifficulty(int difficulty)
    {
        // A tier counts as present only when both of its rewards are zero or more, so a negative
        // amount marks it absent; values above 1 check the hard tier.
        if (difficulty == 0)
            return (EasyMoneyReward >= 0 && EasyGoldReward >= 0);
        else if (difficulty == 1)
            return (MediumMoneyReward >= 0 && MediumGoldReward >= 0);
        else
            return (HardMoneyReward >= 0 && HardGoldReward >= 0);
    }
}
