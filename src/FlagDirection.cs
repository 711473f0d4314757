/*
 * Keeps cloth wind aligned with the root object's heading by rotating the cloth's starting
 * external and random accelerations by the root's rotation each frame. The cloth simulation is
 * switched off while the renderer is not visible.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;

public class FlagDirection : MonoBehaviour 
{
	private Vector3 baseAcceleration;
	private Vector3 baseRandomAcceleration;
	private Cloth flag;

	private void Awake()
	{
		flag = GetComponent<Cloth>();
		baseAcceleration = flag.externalAcceleration;
		baseRandomAcceleration = flag.randomAcceleration;
	}

	private void OnBecameVisible()
	{
		flag.enabled = true;
	}

	private void OnBecameInvisible()
	{
		flag.enabled = false;
	}

	private void Update()
	{
		// Rotation always starts from the values captured in Awake, so turns do not build on each
		// other.
		flag.externalAcceleration = Quaternion.Euler(transform.root.eulerAngles) * baseAcceleration;
		flag.randomAcceleration = Quaternion.Euler(transform.root.eulerAngles) * baseRandomAcceleration;
	}
}
