/*
 * Handles hits from flamethrower particles. Each collision moves the next of four reused impact
 * effects to the hit point, plays its particles and a random clip, and records the Health that was
 * hit. Update then deals per-second damage to that Health for as long as collisions keep arriving
 * within one emission interval of each other.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;

public class FlamethrowerCollision : MonoBehaviour {

	private class FlameImpactEffect
	{
		public GameObject               ImpactEffectInstance;
		public ParticleSystem[]         ImpactParticles;
		public AudioSource              ImpactSound;
	}

	public GameObject					ImpactEffectPrefab;
	public AudioClip[]					ImpactAudioClips;

	private FlameImpactEffect[]			impactEffects;
	private int							currentImpactEffect;
	private ParticleSystem				collisionParticles;
	private float						emissionInterval;

	private float						damageStartTime;
	private Health						collisionHealth;
	private Vector3						collisionHitLoc;

	private float						damage;
	private List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>(16);

	private void Awake()
	{
		// Damage is fetched once here and used as a per-second rate in Update.
		damage = EventManager.RequestSpecialDamage(SpecialType.Flamethrower);
		collisionParticles = GetComponent<ParticleSystem>();

		impactEffects = new FlameImpactEffect[4];
		for (int e = 0; e < impactEffects.Length; e++)
		{
			impactEffects[e] = new FlameImpactEffect();
			impactEffects[e].ImpactEffectInstance = EventManager.RequestSpawnProjectile(ImpactEffectPrefab);
			impactEffects[e].ImpactEffectInstance.transform.SetParent(transform);
			// The effect ends with no parent, so it stays where it is placed instead of following
			// this emitter.
			impactEffects[e].ImpactEffectInstance.transform.SetParent(null);
			impactEffects[e].ImpactSound = impactEffects[e].ImpactEffectInstance.GetComponent<AudioSource>();
			impactEffects[e].ImpactParticles = impactEffects[e].ImpactEffectInstance.GetComponentsInChildren<ParticleSystem>();
		}

		currentImpactEffect = 0;
		// This is the number of seconds between particles; for example, a rate of 20 gives 0.05.
		// It is read once, so later rate changes are ignored.
		emissionInterval = 1.0f / collisionParticles.emission.rate.constant;

		int eventSize = collisionParticles.GetSafeCollisionEventSize();
		// GetCollisionEvents fills this list for each collision, so it gets capacity for the
		// largest batch.
		if (collisionEvents.Count < eventSize)
			collisionEvents = new List<ParticleCollisionEvent>(eventSize);
	}

	private void OnParticleCollision(GameObject go)
	{
		collisionParticles.GetCollisionEvents(go, collisionEvents);
		// Only the first intersection positions the effect.
		collisionHitLoc = collisionEvents[0].intersection;

		impactEffects[currentImpactEffect].ImpactEffectInstance.transform.position = collisionHitLoc;
		impactEffects[currentImpactEffect].ImpactEffectInstance.transform.LookAt(transform);
		for (int i = 0; i < impactEffects[currentImpactEffect].ImpactParticles.Length; i++)
		{
			impactEffects[currentImpactEffect].ImpactParticles[i].Play();
		}

		impactEffects[currentImpactEffect].ImpactSound.clip = ImpactAudioClips[UnityEngine.Random.Range(0, ImpactAudioClips.Length)];
		impactEffects[currentImpactEffect].ImpactSound.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		impactEffects[currentImpactEffect].ImpactSound.Play();

		// Round-robin over the effects: after index 3 it wraps to 0, so a fifth hit reuses the
		// first effect.
		currentImpactEffect = (currentImpactEffect + 1 < impactEffects.Length) ? currentImpactEffect + 1 : 0;

		// A hit on something without Health sets collisionHealth to null, which stops damage at
		// once, even for the previous target.
		collisionHealth = go.GetComponentInParent<Health>();
		if (collisionHealth != null)
		{
			damageStartTime = Time.time;
		}
	}

	private void Update()
	{
		// Damage continues only while the last Health hit is within one emission interval. With
		// damage 100 at 60 fps, each frame deals about 1.67.
		if (collisionHealth == null || (Time.time - damageStartTime) > emissionInterval) return;
		collisionHealth.Damage(damage * Time.deltaTime);
	}
}
