/*
 * Rate-limits submarine special attacks: torpedo specials and fire input each become an
 * EventManager.SpecialUsed report at most once per one-second cooldown, and only while
 * primaryTorpedoFire is set.
 */
using UnityEngine;


public class SubmarineFire : MonoBehaviour
{
    private float previousTorpedoFireTime = 0;
    private float previousHomingFireTime = 0;
    private float torpedoCooldown = 1;
    private float homingMissileCooldown = 1;
    private bool primaryTorpedoFire;
    
    public GameObject[] enableOnPrimaryFire;

    private void OnEnable()
    {

    }

    void EventManager_OnSpecialClick(SpecialType specialType, int fireAmount)
    {
        if (!primaryTorpedoFire)
            return;

        // For example, a torpedo fired at time 5 blocks further requests until time 6.
        if (previousTorpedoFireTime + torpedoCooldown > Time.time)
            return;

        // Only single torpedo requests count; other types or amounts are ignored, though only
        // after the cooldown check.
        if (specialType == SpecialType.Torpedo && fireAmount == 1)
        {
            previousTorpedoFireTime = Time.time;
            EventManager.SpecialUsed( SpecialType.Torpedo, 1);
        }
    }

    void OnDisable()
    {
        // Unsubscribes from fire input only when primaryTorpedoFire is set.
        if (primaryTorpedoFire)
        {
            EventManager.OnFireInput -= EventManager_OnFireInput;
        }
    }

    void EventManager_OnFireInput()
    {
        if (!primaryTorpedoFire)
            return;
        if (previousHomingFireTime + homingMissileCooldown > Time.time)
            return;
        previousHomingFireTime = Time.time;
        EventManager.SpecialUsed( SpecialType.Missile, 1);
    }
}
