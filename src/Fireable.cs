/*
 * Fires a ship's weapons by looking up a projectile entry by type. Its shell prefab is spawned
 * once per barrel of every ready gun; with no shell, the damage goes straight to the target's
 * Health. Start calls OnMyGunUpdated to load the projectile and count barrels. SetGunValues
 * supplies damage, kd, range and the radius flag, and Attack splits the damage evenly across
 * barrels. Subclasses hook spawning, layering, readiness and post-fire behaviour through the
 * virtual methods. The player path limits shots through a static counter on PlayerFireable.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;

public class Fireable : MonoBehaviour {

	public List<Gun>		Guns            = new List<Gun>();
	public SlotType			SlotType;
	public ProjectileType	ProjectileType;
	public bool				Controllable;

	protected Database.Projectile	gun;
	protected GameObject			shell;
	/// <summary>
	/// kd is the value handed to each Gun's CanAttack.
	/// </summary>
	protected float					kd;
	protected float					damage;
	protected float					range;
	protected float					damageIncrease;
	protected bool					useDamageRadius;
	public AudioClip[]			FireClips;
	protected AudioSource			audioSource;
	private float					lastAttackTime = float.NegativeInfinity;
	protected int					barrelAmount;
	public LayerMask				FireLayer;
	public bool						GlowingProjectile;
	public Color					ProjectileCollor;

	Transform testTargetRemoveMePleaseThisShouldntBeHere;

	protected virtual void Awake()
	{
		InitAudio();
	}

	protected virtual void Start()
	{
		OnMyGunUpdated();
	}

	private void InitAudio()
	{
		audioSource = GetComponent<AudioSource>();
		if (audioSource == null)
		{
			audioSource = gameObject.AddComponent<AudioSource>();
		}
		audioSource.playOnAwake = false;
		// Sound is routed to the UI mixer group and is fully 3D, with linear falloff to 250 units
		// and no doppler.
		audioSource.outputAudioMixerGroup = Singleton<AudioManager>.Instance.GetAudioMixerGroup(SoundType.UI);
		audioSource.spatialBlend = 1f;
		audioSource.dopplerLevel = 0f;
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		audioSource.maxDistance = 250f;
	}

	public void OnMyGunUpdated()
	{
		if (ProjectileType == ProjectileType.None) return;
		// Only objects under a root tagged Player check for glowing ammo, and that check may
		// change ProjectileType before the database lookup below.
		if (transform.root.tag == "Player")
			CheckForGlowingAmmo();

		gun = Singleton<Database>.Instance.GetProjectile(ProjectileType);
		if (gun == null) return;
		shell = gun.Shell;

		if(GlowingProjectile)
		{
			// This edits the shell prefab's shared material, so the emission colour applies to
			// every instance that uses that material.
			Material m = shell.GetComponentInChildren<Renderer>().sharedMaterials[0];
			m.EnableKeyword("EMISSION");
			m.SetColor("_EmissionColor", ProjectileCollor);
			DynamicGI.SetEmissive(shell.GetComponentInChildren<Renderer>(), ProjectileCollor);
		}

		// The barrel count is the total number of fire positions across all guns; for example,
		// guns with 2 and 3 positions give 5.
		barrelAmount = 0;
		for (int i = 0; i < Guns.Count; i++)
		{
			for (int j = 0; j < Guns[i].FirePositions.Length; j++)
			{
				barrelAmount++;
			}
		}
	}

	void CheckForGlowingAmmo()
	{
		// Takes the emission colour from the first skinned mesh renderer whose name contains
		// "mech". If none matches, ProjectileCollor keeps its earlier value.
		ShipObject so = FindObjectOfType<ShipObject>();

		if(so == null)
			return;

		PlayerShipData psd = so.ShipData as PlayerShipData;

		if(psd == null)
			return;

		if(psd.UseGlowingAmmo)
		{
			GlowingProjectile = true;
			ProjectileType = ProjectileType.GlowingFlankCannon;

			SkinnedMeshRenderer[] smrs = FindObjectsOfType(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer[];
			for(int i = 0; i < smrs.Length; i++)
			{
				if(smrs[i].name.Contains("mech"))
				{
					Material m = smrs[i].sharedMaterials[0];
					m.EnableKeyword("EMISSION");
					ProjectileCollor = m.GetColor("_EmissionColor");
					break;
				}
			}
		}
	}

	public void SetGunValues(float d, float f, float r, bool useRadiusDamage)
	{
		damage = d;
		kd = f;
		range = r;
		useDamageRadius = useRadiusDamage;
	}

	/// <summary>
	/// The bonus ends through a delayed ResetDamage. A second call replaces the amount, and each
	/// ResetDamage already scheduled still zeroes whatever bonus is set when it runs.
	/// </summary>
	protected void IncreaseDamage(float amount, float time)
	{
		damageIncrease = amount;
		Invoke("ResetDamage", time);
	}

	void ResetDamage()
	{
		damageIncrease = 0;
	}

	protected virtual void OnFireCommand(Vector3 targetPosition, Transform target = null, bool noSpread = false)
	{
		if (ProjectileType == ProjectileType.None)
			return;
		
		// Enemy and ground fireables pass isEnemy as true, which skips the player shot counter.
		Attack(targetPosition, target, noSpread, this is EnemyFireable || this is GroundFireable);
	}

	public virtual void Attack(Vector3 targetPosition, Transform target = null, bool noSpread = false, bool isEnemy = false)
	{
		bool fired = false;
		// Damage plus bonus is split per barrel; for example, (30 + 10) / 5 gives 8 per
		// projectile. With zero barrels this float division gives infinity or NaN.
		float dmg = (damage + damageIncrease) / barrelAmount;

		for (int i = 0; i < Guns.Count; i++)
		{
			if (!CanAttack(Guns[i]))
				continue;

			if(!isEnemy)
			{
				// Each ready player gun takes one shot from the static counter. Below zero, a pop
				// image is shown, the counter resets to 5 and the method returns, so later guns,
				// OnGunFired and the fire sound are all skipped.
				if(--PlayerFireable.fireCount < 0)
				{
					PopMananager.instance.popComponent.ShowPopImage();
					PlayerFireable.fireCount = 5;
					return;
				}
			}

			if (gun.Shell != null)
			{
				for (int j = 0; j < Guns[i].FirePositions.Length; j++)
				{
					var projectile = SpawnProjectile().GetComponent<Projectile>();
					projectile.transform.position = Guns[i].FirePositions[j].position;
					// Unless noSpread is set, each projectile aims one unit above targetPosition.
					var spreadOffset = !noSpread ? Vector3.up * 1f : Vector3.zero;
					projectile.SetProjectile(Guns[i].FirePositions[j], targetPosition + spreadOffset, dmg, useDamageRadius, OnHitEnemy);
					fired = true;
				}
			}
			else
			{
				// With no shell, the damage of each of the gun's barrels goes straight to the
				// target's Health, with a quieter sound per gun.
				if (target != null)
				{
					Health targetHealth = target.GetComponent<Health>();
					if (targetHealth != null)
						targetHealth.Damage(dmg * Guns[i].FirePositions.Length);
				}
				PlaySound(0.65f, UnityEngine.Random.Range(0.9f, 1.1f));
			}

			// Fire runs for every ready gun, whether or not it has a shell.
			Guns[i].Fire();
		}

		// OnGunFired and the louder sound run once per attack, and only if at least one projectile
		// was spawned.
		if (fired)
		{
			OnGunFired();
			PlaySound(1f, UnityEngine.Random.Range(0.5f, 1.4f));
		}
	}

	void gettargettest(Transform himom)
	{
		testTargetRemoveMePleaseThisShouldntBeHere = himom;
	}

	protected void OnHitEnemy(Vector3 pos)
	{
	}

	protected virtual bool CanAttack(Gun gun)
	{
		return gun.CanAttack(kd);
	}

	protected void PlaySound(float volume, float pitch)
	{
		if (FireClips != null && FireClips.Length > 0)
		{
			audioSource.volume = volume;
			audioSource.pitch = pitch;
			// The integer Random.Range excludes its upper bound, so the index always falls inside
			// the array.
			audioSource.PlayOneShot(FireClips[UnityEngine.Random.Range(0, FireClips.Length)]);
		}
	}

	protected virtual void OnGunFired() { }
	protected virtual GameObject SpawnProjectile()
	{
		// The default spawn creates a new shell 10 units above this object, and Attack then moves
		// it to the barrel position.
		var go = Instantiate(shell, transform.position + (Vector3.up * 10), Quaternion.identity);
		SetLayer(go);
		return go;
	}
	protected virtual void SetLayer(GameObject go) { }
}
