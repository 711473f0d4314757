/*
 * On Awake, creates the player from PlayerPrefab at this spawner's position and rotation. It
 * optionally adds a turret 2.5 units higher as a child of the player, registers the player with
 * EventManager, then detaches it from the spawner so the player moves independently in world
 * space.
 */
using UnityEngine;
using WelbeVel;

public class PlayerSpawner : MonoBehaviour
{
    public GameObject PlayerPrefab;
    public GameObject TurretPrefab;

    bool playerSpawned;

    [Header("Only use this to test, turn it off after!!")]
    public bool useShipOverride;
    public TankType OverrideVehicle;

    void Awake()
    {
        // The override is written into the account's ship index before the player is instantiated.
        if (useShipOverride)
        {
            Singleton<Account>.Instance.CurrentShipIndex = (int)OverrideVehicle;
        }
        playerSpawned = true;
        // The player is created as a child of the spawner and detached only after the turret is
        // attached and the player is registered.
        GameObject playerGo = Instantiate(PlayerPrefab, transform.position, transform.rotation, transform);
        if (TurretPrefab != null)
        {
            GameObject turretGo = Instantiate(TurretPrefab, new Vector3(transform.position.x, transform.position.y + 2.5f, transform.position.z), transform.rotation, playerGo.transform);
            turretGo.SetActive(true);
        }

        EventManager.RegisterPlayer(playerGo.transform);
        playerGo.transform.SetParent(null);

        playerSpawned = true;
    }
}
