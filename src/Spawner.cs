/*
 * Holds per-difficulty arrays of spawn points and hidden serialized spawn settings. In Awake it
 * branches on SpawnConditionType: EnemyShips calls SpawnEnemyShips, while AllyShips takes no
 * action.
 */
using UnityEngine;
using WelbeVel;

public class Spawner : MonoBehaviour
{
    /// <summary>
    /// These fields are serialized but hidden from the default Inspector, so their values come only
    /// from saved data.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected SpawnConditionType SpawnConditionType;
    [HideInInspector]
    [SerializeField]
    protected SpawnType SpawnType;
    [HideInInspector]
    [SerializeField]
    protected string SpawnTag;
    [HideInInspector]
    [SerializeField]
    protected int SpawnIndex;

    [SerializeField]
    protected Transform[] EasySpawns;

    [SerializeField]
    protected Transform[] NormalSpawns;

    [SerializeField]
    protected Transform[] HardSpawns;

    Transform[] _spawnedItems;
    public Transform[] SpawnedItems { get { return _spawnedItems; } }


    // Use this for initialization
    void Awake()
    {
        switch (this.SpawnConditionType)
        {
            case SpawnConditionType.EnemyShips:
                SpawnEnemyShips();
                break;
            case SpawnConditionType.AllyShips:
                break;
        }
    }

    void SpawnEnemyShips()
    {

    }

}

/// <summary>
/// Selects the branch that Spawner.Awake takes.
/// </summary>
public enum SpawnConditionType
{
    EnemyShips,
    AllyShips
}
