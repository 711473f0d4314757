/*
 * Pooled wrapper around a ParticleSystem. If none is assigned, it finds one on itself or a child.
 * It forwards Play, Pause and Stop with the _withChildren flag, and while enabled it polls IsAlive
 * every frame, calling the base Ready once the particles have finished.
 */
using UnityEngine;
using WelbeVel.Effects.Api;
using WelbeVel.Pool.Impl;

public class PoolableEffect : PoolableItem, IEffect
{
    [SerializeField]
    private ParticleSystem _particleSystem;

    [SerializeField]
    private bool _withChildren;

    void Awake()
    {
        GetParticleSystem();
    }

    void OnEnable()
    {
        // The lookup is repeated whenever a pooled object is re-enabled, but it only searches
        // while the field is still null.
        GetParticleSystem();
    }

    public void Pause()
    {
        if (_particleSystem != null) _particleSystem.Pause(_withChildren);
    }
    
    public void Play()
    {
        if (_particleSystem != null) _particleSystem.Play(_withChildren);
    }

    public void Stop()
    {
        if (_particleSystem != null) _particleSystem.Stop(_withChildren);
    }

    private void GetParticleSystem()
    {
        if (_particleSystem == null) _particleSystem = GetComponentInChildren<ParticleSystem>();
    }

    void Update()
    {
        if (!_isEnabled || _particleSystem == null) return;

        // With _withChildren set, IsAlive also counts child systems, so Ready waits for all of
        // them.
        _isAlive = _particleSystem.IsAlive(_withChildren);
        
        if (!_isAlive) Ready();
    }

    public override void ResetState()
    {
        base.ResetState();
    }
}
