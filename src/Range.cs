/*
 * Serializable bounds with a commander boost value.
 */
using UnityEngine;

[System.Serializable]
public class Range
{
    public float CommanderBoost;

    public float Max;
    public float Min;
}
