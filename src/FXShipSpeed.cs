/*
 * Starts the nearest parent particle system when the parent Ship's speed rises above Treshold and
 * stops it below; exactly at Treshold nothing changes.
 */
using UnityEngine;

public class FXShipSpeed : MonoBehaviour 
{

	private Ship ship;
	private ParticleSystem ps;

	public float Treshold = 20;

	private void Awake()
	{
		ship = GetComponentInParent<Ship>();
		ps = GetComponentInParent<ParticleSystem>();
	}

	// Update is called once per frame
	void Update ()
	{
		if (ship != null && ps != null)
		{
			if (ship.CurrentSpeed > Treshold && !ps.isPlaying) ps.Play();
			else if (ship.CurrentSpeed < Treshold && ps.isPlaying) ps.Stop();
		}
	}
}
