/*
 * Plays a ship's sinking particles when the Health on its root object reports death. Start
 * subscribes to that event, collects the particle systems under sinkEffectTransform, moves that
 * transform under the object tagged ParticlePool and hides it, so the effect no longer sits in the
 * ship's hierarchy. On death the effect is shown, placed at the ship's position and rotation, and
 * played. A coroutine on this component stops it after effectDuration seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShipSinkEffect : MonoBehaviour
{
    public UnityEngine.Transform sinkEffectTransform;

    /// <summary>
    /// Filled in Start, and PlaySinkEffect and SinkDuration loop over it, so a death must come
    /// after Start has run.
    /// </summary>
    ParticleSystem[] sinkEffect;

    public float effectDuration = 20f;

    void OnDestroy()
    {
        Health health = transform.root.GetComponent<Health>();
        if (health != null)
        {
            health.OnDeath -= PlayDeathFX_onDeath;
        }
    }

    private void OnDisable()
    {
        StopCoroutine(SinkDuration());
        if (sinkEffect != null)
        {
            for (int i = 0; i < sinkEffect.Length; i++)
            {
                sinkEffect[i].Stop();
            }
        }
    }

    void PlayDeathFX_onDeath()
    {
        // Start left the effect object inactive, so it is switched on before its particles are
        // played.
        sinkEffectTransform.gameObject.SetActive(true);
        PlaySinkEffect();
    }

    void Start()
    {
        // Subscribe to health death event
        transform.root.GetComponent<Health>().OnDeath += PlayDeathFX_onDeath;

        // Find sink effect
        sinkEffect = sinkEffectTransform.GetComponentsInChildren<ParticleSystem>();

        // Parent to particle pool
        sinkEffectTransform.SetParent(GameObject.FindGameObjectWithTag("ParticlePool").transform);

        // Deactivate sink effect
        sinkEffectTransform.gameObject.SetActive(false);
    }

    public void PlaySinkEffect()
    {
        // Play sink effect
        sinkEffectTransform.position = transform.position;
        sinkEffectTransform.rotation = transform.rotation;

        for (int i = 0; i < sinkEffect.Length; i++)
        {
            sinkEffect[i].Play();
        }
        StartCoroutine(SinkDuration());
    }

    IEnumerator SinkDuration()
    {
        yield return new WaitForSeconds(effectDuration);
        for (int i = 0; i < sinkEffect.Length; i++)
        {
            sinkEffect[i].Stop();
        }
    }
}
