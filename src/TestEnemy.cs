using UnityEngine;

public class TestEnemy : MonoBehaviour 
{
	/// <summary>
	/// Set from the Inspector to send an enemy-killed event once and then deactivate this object.
	/// </summary>
	public bool killMe;

	// Update is called once per frame
	void Update () 
	{
		if(killMe)
		{
			EventManager.EnemyKilled(transform);
			killMe = false;
			gameObject.SetActive(false);
		}
	}
}
