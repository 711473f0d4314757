/*
 * Listens for drop requests and may spawn a random pickup prefab from the database at the given
 * position.
 */
using UnityEngine;
using WelbeVel;

public class PickupManager : MonoBehaviour
{
    PickupType pickup;
    int getPickup;
    int goldCounter;

    public int maxGoldPickUpsPerLevel = 5;

    void OnEnable ()
	{
	    EventManager.OnDropPickup += EventManager_OnDropPickup;
	}

    void OnDisable ()
	{
		EventManager.OnDropPickup -= EventManager_OnDropPickup;
	}

	void EventManager_OnDropPickup(Vector3 position)
	{
		// Random.Range(0, 100) yields 0 to 99, so the values 0 to 23 give a 24 percent drop
		// chance.
		int roll = Random.Range (0,100);

		if (roll <= 23) 
		{
			SelectPickup();
			getPickup = (int)pickup;
			Database.Pickup dataItem = Singleton<Database>.Instance.GetPickup ((PickupType)getPickup);
			GameObject pickupInstance = Instantiate (dataItem.Prefab, transform);
			pickupInstance.transform.parent = null;
            pickupInstance.transform.position = position;
			Pickup pickupComp = pickupInstance.GetComponent<Pickup> ();
		}
	}

    void SelectPickup()
    {
        // Rolls 1 to 23: 1-3 Repair, 4-6 Airstrike, 7-9 Flamethrower, 10-12 Gold, 13-23 Cash.
        int roll = Random.Range(1, 24);

        if (roll <= 3)
        {
            pickup = PickupType.Repair;
        }
        else if (roll <= 6)
        {
            pickup = PickupType.Airstrike;
        }
        else if (roll <= 9)
        {
            pickup = PickupType.Flamethrower;
        }
        else if (roll <= 12)
        {
            // goldCounter only rises here, so once maxGoldPickUpsPerLevel gold drops have spawned,
            // further gold rolls give Cash.
            if (goldCounter >= maxGoldPickUpsPerLevel)
			{
				pickup = PickupType.Cash;
			}
			else
			{
				pickup = PickupType.Gold;
				goldCounter++;
			}

        }
        else if (roll <= 23)
        {
            pickup = PickupType.Cash;
        }
    }
}
