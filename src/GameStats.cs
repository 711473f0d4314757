/*
 * Collects mission statistics in a static Instance: gold and cash pickups, a destruction score and
 * the player's damage. Handlers attach in Awake and detach in OnDestroy, so counting continues
 * while the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

public class GameStats : MonoBehaviour
{
	public static GameStats Instance;

	public float TotalPickedUpCash = 0;
	public float TotalPickedUpGold = 0;
	
	public int UnitsDestroyed = 0;
	
	public int DamageCost
	{
		get
		{
			if(player == null) return 0;
				Health health = player.GetComponent<Health>();
			// Damage is lost health rounded to the nearest integer, so StartHealth 100 and
			// CurrentHealth 62.4 give 38.
			if(health != null) return Mathf.RoundToInt(health.StartHealth - health.CurrentHealth);
			return 0;
		}
	}

    [HideInInspector]
	public Player player;
	
    private void Awake()
    {
		Instance = this;

		EventManager.OnPickup += OnPickup;
		EventManager.OnRegisterPlayer += RegisterPlayer;
		EventManager.OnEnemyKilled += OnEnemyKilledCounter;
        EventManager.OnAllyKilled += OnEnemyKilledCounter;

    }

	void RegisterPlayer(Transform trans)
	{
		player = trans.GetComponent<Player>();
	}
	
    private void OnDestroy()
    {
		EventManager.OnPickup -= OnPickup;
		EventManager.OnEnemyKilled -= OnEnemyKilledCounter;
        EventManager.OnAllyKilled -= OnEnemyKilledCounter;
		EventManager.OnRegisterPlayer -= RegisterPlayer;
    }

    void OnEnemyKilledCounter(Transform trans)
    {
        CharacterShip character = trans.GetComponent<CharacterShip>();

        // Enemy and ally deaths both arrive here, but only ships whose data is EnemyShipData add
        // their DestructionReward.
        if(character != null && character.Data is EnemyShipData)
        {
            var data = (EnemyShipData)character.Data;
            if(data != null)
                UnitsDestroyed += data.DestructionReward;
        }
    }
	
	void OnPickup(PickupType pickupType, float value)
	{
		switch (pickupType)
		{			
			case PickupType.Gold:
				TotalPickedUpGold += value;
				break;
				
			case PickupType.Cash:
				TotalPickedUpCash += value;
				break;
		}
	}
}
