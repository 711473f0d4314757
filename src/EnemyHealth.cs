/*
 * Runs an enemy's death sequence: marks it dead, reports the kill, optionally drops a pickup and
 * stops its driving, then starts the damage, explosion and shader effects. Physics is shut off 0.3
 * seconds later and the collider child after 3 real-time seconds.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyHealth : DestroyFxHealth
{
    public bool DropPickup = true;

    protected override void Death()
    {
        hasDied = true;

        OnDeathCallBack();

        EventManager.EnemyKilled(transform);

        if (DropPickup)
            EventManager.DropPickup(transform.position);

        // Disabling ship controll
        GetComponent<CharacterShip>().enabled = false;

        TrackMovement trackMovement = GetComponent<TrackMovement>();
        if (trackMovement != null) trackMovement.enabled = false;

        DOVirtual.DelayedCall(0.3f, DisableAllPhysics);

        //Disable ObjectAndColliders after certain time

        DamageTheModel();
        PlayExplosionParticle();

        //Shader

        PlayDeathShaderFx(8, 1);

        destroyed?.Invoke();

        StartCoroutine(CheckTime());
    }

    IEnumerator CheckTime()
    {

        // Real-time wait, so the 3-second delay holds even when time scale is slowed or paused.
        yield return new WaitForSecondsRealtime(3f);

        if (transform.Find("Colliders"))
        {
            transform.Find("Colliders").gameObject.SetActive(false);
        }
        else if (transform.Find("Colliders(Clone)"))
        {
            transform.Find("Colliders(Clone)").gameObject.SetActive(false);
        }



        yield break;

    }


}
