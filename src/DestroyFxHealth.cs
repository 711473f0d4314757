using UnityEngine;
using DG.Tweening;

/// <summary>
/// Health with destruction effects: a damaged texture, an explosion, a burn-off shader effect and
/// frozen physics. Subclasses choose which effects their Death plays.
/// </summary>
public class DestroyFxHealth : Health
{
    #region Variables

    [Header("Destroy FX")]
    public Texture DamagedTexture;
    public GameObject ExplosionParticle;
    public Color DeathShaderColor = new Color(1.00f, 0.40f, 0.00f, 1.00f);

    /// <summary>
    /// Raised by the subclasses once the death effects have started.
    /// </summary>
    public System.Action destroyed;

    protected bool hasDied;

    #endregion

    #region Unity Lifecycle

    protected override void OnEnable()
    {
        base.OnEnable();
        hasDied = false;
    }

    #endregion

    #region Methods

    protected override void Death()
    {
        hasDied = true;

        OnDeathCallBack();
    }

    /// <summary>
    /// Raises OnDeath and starts the Death component.
    /// </summary>
    protected void OnDeathCallBack()
    {
        base.Death();
    }

    /// <summary>
    /// Swaps the main texture of every renderer for the damaged one. Each renderer gets its own
    /// material copy, so other units keep their look.
    /// </summary>
    public void DamageTheModel()
    {
        if (DamagedTexture == null)
        {
            return;
        }

        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            if (renderer.material != null)
            {
                renderer.material.SetTexture("_MainTex", DamagedTexture);
            }
        }
    }

    public void PlayExplosionParticle()
    {
        if (ExplosionParticle == null)
        {
            return;
        }

        // Spawned through the projectile pool; without a pool there is no explosion.
        GameObject fx = EventManager.RequestSpawnProjectile(ExplosionParticle);
        if (fx != null)
        {
            fx.transform.position = transform.position;
        }
    }

    /// <summary>
    /// Runs the burn-off of the ship shader: "_time" goes from startTime down to 0 over duration
    /// seconds, in DeathShaderColor.
    /// </summary>
    public void PlayDeathShaderFx(float startTime = 8.0f, float duration = 1.0f)
    {
        foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
        {
            Material material = meshRenderer.material;
            if (material != null)
            {
                material.SetColor("_Color", DeathShaderColor);
                material.SetFloat("_time", startTime);
                material.DOFloat(0, "_time", duration);
            }
        }
    }

    /// <summary>
    /// Freezes every rigidbody of the unit, so the wreck stays where it is.
    /// </summary>
    public void DisableAllPhysics()
    {
        foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>())
        {
            rb.velocity = Vector3.zero;
            rb.isKinematic = true;
        }
    }

    #endregion
}
