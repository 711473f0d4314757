/*
 * In Awake, spawns the Database's enemy prefab for Type at this spawner's pose, then unparents it
 * while keeping its world pose.
 */
using UnityEngine;
using WelbeVel;

public class EnemySpawner : MonoBehaviour
{
    private bool spawned;
    public TankType Type;

    private void Awake()
    {
        GameObject _prefab = Singleton<Database>.Instance.GetEnemy(Type).Prefab;
        spawned = true;
        GameObject clon = Instantiate(_prefab, transform.position, transform.rotation, transform);
        clon.transform.SetParent(null);

    }

    
}
