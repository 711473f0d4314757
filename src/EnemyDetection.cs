/*
 * Keeps a list of objects inside its trigger, keyed by their root transform. Every half second it
 * picks the live one with the least current health and raises FireOnEnemy with it, or with null.
 * The loop starts when the first target enters and stops when the list empties.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using WelbeVel;

public class EnemyDetection : MonoBehaviour
{
    private class Target
    {
        public Transform Enemy;
        public Health Health;

        public Target(Transform t)
        {
            Enemy = t;
            Health = t.GetComponent<Health>();
        }
    }

    private Transform curTarget;
    public class FireEvent : UnityEvent<Transform> { }
    private List<Target> targets = new List<Target>();

    public FireEvent FireOnEnemy = new FireEvent();

    public void OnTriggerEnter(Collider other)
    {
        Target target = new Target(other.transform.root);
        targets.Add(target);
        // Starting only on the first entry keeps a single loop running; each entering collider
        // adds its own entry.
        if (targets.Count == 1)
        {
            StartCoroutine("LoopThroughTargets");
        }
    }

    public void OnTriggerExit(Collider other)
    {
        targets.Remove(targets.Find(x => x.Enemy == other.transform.root));

        if (targets.Count == 0)
        {
            StopCoroutine("LoopThroughTargets");
        }

        // Losing the current target is reported at once with null, without waiting for the next
        // tick.
        if (curTarget == other.transform.root)
        {
            curTarget = null;

            if (FireOnEnemy != null)
            {
                FireOnEnemy.Invoke(null);
            }
        }
    }

    private IEnumerator LoopThroughTargets()
    {
        while (targets.Count > 0)
        {
            if (targets.Count > 1)
            {
                targets.Sort((x, y) => x.Health.CurrentHealth.CompareTo(y.Health.CurrentHealth));

                // After sorting by health, dead targets at the front are dropped. With a single
                // target nothing is dropped, and a dead one just gives null.
                while(targets.Count > 0 && !targets[0].Health.IsAlive())
                {
                    targets.RemoveAt(0);
                }
            }

            curTarget = (targets.Count <= 0 || !targets[0].Health.IsAlive()) ? null : targets[0].Enemy;

            if (FireOnEnemy != null)
            {
                FireOnEnemy.Invoke(curTarget);
            }

            yield return new WaitForSeconds(0.5f);
        }

        yield return null;
    }
}
