/*
 * Runs the flamethrower special. On Awake it places a flame shell instance at each fire position
 * of this object's Gun and gathers their particle systems and sound sources. When the special is
 * used, it plays all of them for ten seconds while Update aims each instance along the camera ray
 * through the latest targeting screen point. A use while the flame is already active does not
 * restart it but adds one to the account's flamethrower amount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;

public class FlamethrowerFire : MonoBehaviour
{
	private const float FLAMETHROWER_DURATION =  10.0f;

	private ParticleSystem[]	flamethrowerEffects;
	private bool				flameActive;
	private AudioSource[]		flameSounds;

	private Vector2 screenPos = Vector2.zero;
	private GameObject[]		flamethrowerInstances; 

	private void Awake()
	{
		// The stored point drives aiming in Update, and it stays (0,0) until this callback first
		// runs.
		EventManager.RequestTargettingPosition(SetTargettingPosition);
		Gun gun = GetComponent<Gun>();
		flamethrowerInstances = new GameObject[gun.FirePositions.Length];
		List<ParticleSystem> f_effects = new List<ParticleSystem>();
		for (int i = 0; i < gun.FirePositions.Length; i++)
		{
			// Each flame is parented to its fire position, so it moves with the gun.
			GameObject flame = Instantiate(Singleton<Database>.Instance.GetProjectile(ProjectileType.Flamethrower).Shell, gun.FirePositions[i].position, gun.FirePositions[i].rotation, gun.FirePositions[i]);
			flamethrowerInstances[i] = flame;
			ParticleSystem[] particles = flame.GetComponentsInChildren<ParticleSystem>();
			for (int p = 0; p < particles.Length; p++)
			{
				f_effects.Add(particles[p]);
			}
		}
		flamethrowerEffects = f_effects.ToArray();
		
		flameSounds = new AudioSource[flamethrowerInstances.Length];
		for (int i = 0; i < flamethrowerInstances.Length; i++)
		{
			// One AudioSource is taken from each instance's root object, while particle systems
			// come from all of its children.
			flameSounds[i] = flamethrowerInstances[i].GetComponent<AudioSource>();
		}
	}

	private void OnEnable()
	{
		EventManager.OnSpecialUsed += OnSpecialUsed;
	}

	private void OnDisable()
	{
		EventManager.OnSpecialUsed -= OnSpecialUsed;
	}

	private void OnSpecialUsed(SpecialType specialType, int amount)
	{
		if (specialType != SpecialType.Flamethrower) return;

		if (!flameActive)
		{
			StartCoroutine(StartFlamethrower());
		}
		else
		{
			Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Flamethrower] += 1;
		}
	}

	private void SetTargettingPosition(Vector2 pos)
	{
		screenPos = pos;
	}

	private void Update()
	{
		if (flameActive && Camera.main != null)
		{
			Ray ray = Camera.main.ScreenPointToRay(screenPos);
			for (int i = 0; i < flamethrowerInstances.Length; i++)
			{
				// Every flame looks at a point 1000 units from this object along the ray
				// direction, so all flames point the same way.
				flamethrowerInstances[i].transform.LookAt(transform.position + (ray.direction * 1000f));
			}
		}
	}

	private IEnumerator StartFlamethrower()
	{
		flameActive = true;

		for (int i = 0; i < flamethrowerEffects.Length; i++)
		{
			flamethrowerEffects[i].Play();
		}
		for (int j = 0; j < flameSounds.Length; j++)
		{
			flameSounds[j].Play();
		}

		// The flame runs a fixed 10 seconds.
		yield return new WaitForSeconds(FLAMETHROWER_DURATION);

		for (int i = 0; i < flamethrowerEffects.Length; i++)
		{
			flamethrowerEffects[i].Stop();
		}
		for (int j = 0; j < flameSounds.Length; j++)
		{
			flameSounds[j].Stop();
		}

		flameActive = false;
	}
}
