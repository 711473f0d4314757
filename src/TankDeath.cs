/*
 * After the base death logic, immediately stops driving, navigation, the behavior tree and
 * rigidbody motion, then destroys the object after TimeBeforeDespawn seconds.
 */
using UnityEngine;
using System.Collections;

public class TankDeath : Death
{
	public float TimeBeforeDespawn = 5;

	protected override void DoDeath()
	{
		base.DoDeath();
		StartCoroutine(Despawn());
		GetComponent<EVP.VehicleController>().enabled = false;
		GetComponentInChildren<UnityEngine.AI.NavMeshAgent>().enabled = false;
		GetComponentInChildren<BehaviorDesigner.Runtime.BehaviorTree>().enabled = false;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	IEnumerator Despawn()
	{
		yield return new WaitForSeconds(TimeBeforeDespawn);
		Destroy(gameObject);
	}
}
