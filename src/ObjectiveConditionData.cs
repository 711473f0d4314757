/*
 * Serializable settings for one objective condition. ConditionType selects the kind, and the other
 * fields hold targets, destination, time limit, spawner tag or objects to enable.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectiveConditionData
{
    [SerializeField]
    public ConditionType ConditionType;

    public MissionDestructibles[] Destructibles;

    public uint RequiredTargets;

    public uint[] GroupRequiredTargets;

    public bool UseSeperateRequiredTargets;

    public Transform Destination;

    public float TimeLimit;

    public bool SuccessOnZero;

    public string SpawnerTag;

    public int GlobalIndex;

    public GameObject[] EnableGameObjects;

    public string ObjectiveDescriptionKey;
}
