/*
 * Fired shots that deal damage on impact and then return to the pool. SetProjectile loads the
 * damage, the owning ship's root, the radius flag and an optional hit callback. OnCollisionEnter
 * then looks for a Health on what was struck, damages it and records the attacker, then plays hit
 * or miss FX with audio and can also damage nearby objects. Every path ends in SelfDestruct, and
 * enabling the object starts a timer that despawns projectiles that never hit anything.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;

public class Projectile : MonoBehaviour
{
    [Header("Projectile")]
    [ReadOnly] public float damage;

    [Header("FX")]
    public GameObject HitFX;
    public GameObject DestroyFX;

    public Transform shipOrigin;

    [Header("Audio")]
    public AudioClip HitClip;
    public AudioClip DestroyClip;

    [Header("Physics")]
    public float AddExplosionForce;
    public float ExplosionRadius;

    public float selfDestructTime = 10;

    protected System.Action<Vector3> onHitEnemyCallback;

    [Header("Damage Radius")]
    public bool UseDamageRadius = true;
    public float DamageRadius = 5;

    protected virtual void Awake()
    {

    }
    protected virtual void OnEnable()
    {
        CancelInvoke();
        // Pending invokes are cancelled before the timer is started again, so a pooled instance
        // that is re-enabled does not keep an old self-destruct timer. It then despawns after
        // selfDestructTime seconds, which is 10 by default.
        Invoke("SelfDestruct", selfDestructTime);
    }

    public virtual void SetProjectile(Transform start, Vector3 target, float dam, bool useDamageRadius, System.Action<Vector3> callback = null)
    {
        damage = dam;
        // The root is stored so that lastAttacker names the whole ship rather than the turret or
        // muzzle transform passed in.
        shipOrigin = start.root;
        UseDamageRadius = useDamageRadius;
        onHitEnemyCallback = callback;
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        // The lookup checks the struck object, then the hierarchy root, then the nearest parent,
        // and the first Health found is used.
        Health health = collision.gameObject.GetComponent<Health>();
        if (health == null)
        {
            health = collision.transform.root.GetComponent<Health>();
        }
        if (health == null)
        {
            health = collision.transform.GetComponentInParent<Health>();
        }
        if(health != null)
        {
            health.TakeDamage(damage);
            health.lastAttacker = shipOrigin;
            if (onHitEnemyCallback != null)
            {
                // The callback receives only the first contact point of the collision.
                onHitEnemyCallback(collision.contacts[0].point);
            }
            if (HitFX != null)
            {
                // The hit sound plays only when HitFX is assigned.
                PlayFX(HitFX);
                Singleton<AudioManager>.Instance.PlayOneShot(HitClip, 0.1f, SoundType.UI, 1f);
            }
        }
        else
        {
            if (DestroyFX != null)
            {
                PlayFX(DestroyFX);
                Singleton<AudioManager>.Instance.PlayOneShot(DestroyClip, 0.5f, SoundType.UI, 1f);
            }
        }

        if (UseDamageRadius)
        {
            // This runs on misses as well, so health may be null here.
            RadialDamage(health);
        }

        SelfDestruct();
    }

    protected void RadialDamage(Health healthHitObj)
    {
        // The sphere only finds colliders on the projectile's own layer. The directly hit Health
        // is added to the list first so it is not damaged twice, and each Health is damaged once
        // even when several of its colliders overlap.
        Collider[] models = Physics.OverlapSphere(transform.position, DamageRadius, 1 << gameObject.layer);
        List<Health> attachedHealths = new List<Health>();
        attachedHealths.Add(healthHitObj);
        foreach (Collider model in models)
        {
            Health otherHealth = model.transform.GetComponentInParent<Health>();
            if (otherHealth == null || attachedHealths.Contains(otherHealth))
                continue;

            otherHealth.TakeDamage(damage);
            attachedHealths.Add(otherHealth);
        }
    }

    /// <summary>
    /// Spawns the given Object from the object pool given
    /// </summary>
    protected virtual void PlayFX(GameObject fx)
    { 
        GameObject _fx = EventManager.RequestSpawnProjectile(fx);
        _fx.transform.position = transform.position;
    }

    protected virtual void SelfDestruct()
    {
        // The timer is cancelled so that a despawn caused by a collision is not followed by a
        // second, timed despawn.
        CancelInvoke("SelfDestruct");
        EventManager.DespawnProjectile(transform.gameObject);
    }

    public void DoSelfDestruct()
    {
        SelfDestruct();
    }
}
