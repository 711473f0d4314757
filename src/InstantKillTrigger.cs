/*
 * Damages any root object with Health that enters the trigger, using airstrike damage fetched once
 * in Start.
 */
using UnityEngine;

public class InstantKillTrigger : MonoBehaviour
{
    float damage;

    void Start()
    {
       damage =  EventManager.RequestSpecialDamage(SpecialType.Airstrike);
    }

	void OnTriggerEnter(Collider col)
	{
		Health enemy = col.transform.root.GetComponent<Health>();
		if (enemy != null)
		{
            enemy.Damage(damage);
		}
	}
}
