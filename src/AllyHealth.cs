/*
 * Ally death sequence. It flags the death, raises callbacks and the AllyKilled event, and stops
 * movement. Physics is disabled 0.3 s later, while damage, explosion and shader effects play at
 * once. After three real-time seconds the collider child is switched off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AllyHealth : DestroyFxHealth
{

    protected override void Death()
    {
        hasDied = true;

        OnDeathCallBack();

        EventManager.AllyKilled(transform);

        GetComponent<CharacterShip>().enabled = false;


        var track = GetComponent<TrackMovement>();
        if (track != null)
            track.enabled = false;


        // Disabling physics waits 0.3 s instead of happening at once.
        DOVirtual.DelayedCall(0.3f, DisableAllPhysics);

        DamageTheModel();

        PlayExplosionParticle();

        PlayDeathShaderFx(8.0f, 1.0f);

        if (destroyed != null)
        {
            destroyed();
        }

        StartCoroutine(CheckTime());
    }

    IEnumerator CheckTime()
    {
        // This is real time, so it is unaffected by Time.timeScale.
        yield return new WaitForSecondsRealtime(3);
        // Looks for a child named "Colliders", then for its instantiated name "Colliders(Clone)".
        if (transform.Find("Colliders"))
        {
            transform.Find("Colliders").gameObject.SetActive(false);
        }
        else if (transform.Find("Colliders(Clone)"))
        {
            transform.Find("Colliders(Clone)").gameObject.SetActive(false);
        }
    }
}
