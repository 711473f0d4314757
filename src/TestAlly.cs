using UnityEngine;

public class TestAlly : MonoBehaviour {

	/// <summary>
	/// Set from the Inspector to send an ally-killed event once and then deactivate this object.
	/// </summary>
	public bool killMe;

	// Update is called once per frame
	void Update () 
	{
		if(killMe)
		{
			EventManager.AllyKilled(transform);
			killMe = false;
			gameObject.SetActive(false);
		}
	}
}
