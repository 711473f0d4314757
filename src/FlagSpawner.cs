/*
 * Creates at most one flag instance as a child of this object and keeps its Cloth. It can also
 * freeze physics by making every child Rigidbody kinematic.
 */
using UnityEngine;

public class FlagSpawner : MonoBehaviour 
{
	public GameObject							FlagPrefab;
	public Texture2D							DefaultFlag;
	public Cloth								flag {get; protected set;}

	public void SpawnFlag()
	{
		// Once a Cloth is found, later calls do nothing. If the prefab has no Cloth, flag stays
		// null and a later call spawns another instance.
		if (flag == null && FlagPrefab != null)
			flag = Instantiate(FlagPrefab, transform).GetComponentInChildren<Cloth>();
	}

	public void DisableFlagPhysics()
	{
		Rigidbody[] rbs = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rb in rbs)
		{
			rb.isKinematic = true;
		}
	}
}
