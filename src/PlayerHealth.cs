/*
 * Handles health for the player vessel. A Repair special restores health to StartHealth and plays
 * a shader tween and a sound. Every health change is broadcast as the fraction currentHealth /
 * StartHealth. On death, the endless-mode revive check can cancel the death before any death event
 * or effect runs.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;
using WelbeVel;
using WelbeVel.Audio;

/// <summary>
/// This class is for the player vehicle. It will check if the player hp is diminished. 
/// </summary>
public class PlayerHealth : DestroyFxHealth
{
	public AudioClip RepairSound;
    public bool PlayDeadShaderEffect = true;

    protected List<Tween> _repairTweans = new List<Tween>();
	
	protected override void OnEnable()
	{
		base.OnEnable();
		EventManager.OnSpecialUsed += EventManager_OnSpecialUsed;
	}
	
	void OnDisable()
	{
		EventManager.OnSpecialUsed -= EventManager_OnSpecialUsed;
	}
	
	void EventManager_OnSpecialUsed(SpecialType special, int amount)
	{
		if(special == SpecialType.Repair)
		{
			PlayRecoverHealthFx();
			RecoverHealth(StartHealth);
			Singleton<AudioManager>.Instance.PlayOneShot(RepairSound, 0.7f, SoundType.UI);
		}
	}

    protected void PlayRecoverHealthFx()
    {
        MeshRenderer[] _meshRenderers = GetComponentsInChildren<MeshRenderer>();

        // Running tweens are killed before new ones start, so quick repeated repairs never leave
        // two tweens driving the same "_time" property.
        foreach (Tween aTween in _repairTweans)
        {
            aTween.Kill();
        }
        _repairTweans.Clear();

        foreach (MeshRenderer _meshRenderer in _meshRenderers)
        {
            if (_meshRenderer != null && _meshRenderer.material != null)
            {
                // These calls write sharedMaterial, so the color change and the "_time" tween
                // reach every renderer that uses the same material. The tween runs "_time" from 3
                // to -100 over 9 seconds.
                _meshRenderer.sharedMaterial.SetColor("_Color", new Color(1.00f, 1.00f, 1.00f, 0.4f));
                _meshRenderer.sharedMaterial.SetFloat("_time", 3);
                _repairTweans.Add(_meshRenderer.sharedMaterial.DOFloat(-100, "_time", 9));
            }
        }
    }
	
	protected override void OnHealthChanged()
	{
		EventManager.PlayerHealthChanged(currentHealth / StartHealth);
	}
	
	protected override void Death()
	{
        if (EndlessManager.Instance != null)
        {
            // When a revive is granted, the method returns before base.Death, so PlayerKilled, the
            // death effects and the destroyed callback are all skipped.
            if (EndlessManager.Instance.CheckRevive())
            {
                return;
            }
        }

		base.Death();

		EventManager.PlayerKilled();
        PlayDeath();
        
		if(destroyed != null)
			destroyed();
	}

    public void PlayDeath()
    {
        // With the shader effect off, model damage and the shader are skipped, but physics is
        // still disabled and the explosion still plays.
        if (PlayDeadShaderEffect)
        {
            DamageTheModel();
            PlayDeathShaderFx();
        }
        DisableAllPhysics();
        PlayExplosionParticle();
    }
}
