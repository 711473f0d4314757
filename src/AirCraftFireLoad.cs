using UnityEngine;
using DG.Tweening;

/// <summary>
/// The airstrike aircraft's load: Use drops the payload from the aircraft onto the target.
/// </summary>
public class AirCraftFireLoad : MonoBehaviour, IFireLoad
{
    // Carries the InstantKillTrigger that damages what it lands on.
    public GameObject Payload;
    public float ReleaseTime = 1.0f;

    Tween release;

    public bool IsFiring { get { return release != null && release.IsPlaying(); } }

    public void Use(Transform target)
    {
        // The load is released once, although AirCraftFire uses it on every update; a target
        // that died meanwhile gets nothing.
        if (target == null || release != null)
            return;

        GameObject payload = Instantiate(Payload, transform.position, transform.rotation);
        release = payload.transform.DOMove(target.position, ReleaseTime);
    }
}
