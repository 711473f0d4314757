/*
 * Turns an airstrike special into a spawned aircraft. While enabled it subscribes to EventManager,
 * caching target changes and the registered player, and runs FireAirstrike when an Airstrike
 * special is used with amount 1. FireAirstrike uses the cached target, or else scans around the
 * player. It refuses when the target is missing or dead or the cooldown has not elapsed. Otherwise
 * it spawns AircraftPrefab near the camera and passes the target to the aircraft's behavior tree.
 */
using System;
using UnityEngine;
using DG.Tweening;
using WelbeVel;
using WelbeVel.Utility;
using BehaviorDesigner.Runtime;


public class AirstrikeSpawner : MonoBehaviour
{
    public GameObject AircraftPrefab;


    /// <summary>
    /// Seconds required between airstrikes; primaryFireCooldown replaces it while
    /// primaryFireAirstrike is set.
    /// </summary>
    private float fireCooldown = 3.0f;
    private float primaryFireCooldown = 1.0f;

    private Transform currentTarget;

    private float previousFireTime;
    
    private bool primaryFireAirstrike;

    public GameObject[] enableOnPrimaryFire;

    protected Transform player;

    private void OnEnable()
    {
        EventManager.OnSpecialUsed += EventManager_OnSpecialUsed;
        EventManager.OnTargetChanged += EventManager_OnTargetChanged;
        EventManager.OnRegisterPlayer += RegisterPlayer;

        // The cooldown counts from enable time, so a request right after enabling is refused.
        previousFireTime = Time.time;
    }

    protected virtual void RegisterPlayer(Transform trans)
    {
        player = trans;
    }

    private void OnDisable()
    {
        EventManager.OnSpecialUsed -= EventManager_OnSpecialUsed;
        EventManager.OnTargetChanged -= EventManager_OnTargetChanged;
        EventManager.OnRegisterPlayer -= RegisterPlayer;


        primaryFireAirstrike = false;
    }

    private void EventManager_OnSpecialUsed(SpecialType type, int amount)
    {
        if (type == SpecialType.Airstrike && amount == 1)
        {
            FireAirstrike();
        }
    }

    private void EventManager_OnTargetChanged(Transform target)
    {
        currentTarget = target;
    }

    private void FireAirstrike()
    {
        // The scan reads player.position, so a player must have been registered first.
        if (currentTarget == null)
        {
            currentTarget = FindClosedTarget(player);
        }

        // For example, with the last fire at t=10 and the 3 s cooldown, a request at t=12 is
        // refused because 13 > 12.
        if (currentTarget == null || TargetDead(currentTarget) || previousFireTime + (primaryFireAirstrike ? primaryFireCooldown : fireCooldown) > Time.time)
        {
            // A refused request adds one airstrike back to the account, except in primary-fire
            // mode.
            if (primaryFireAirstrike == false)
                Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike] += 1;

            return;
        }

        if (currentTarget != null)
        {
            previousFireTime = Time.time;

            var cam = Camera.main.transform;

            // The aircraft starts 10 units behind the camera and a random distance of up to 200
            // units to either side. Only the camera's yaw is used for its rotation.
            Vector3 spawnPos = cam.position + -10.0f * cam.forward + UnityEngine.Random.Range(-200.0f, 200.0f) * cam.right;

            Quaternion spawnRotation = Quaternion.Euler(0, cam.eulerAngles.y, 0);

            // The aircraft spawns 20 units above the camera. The prefab needs a BehaviorTree with
            // a SharedTransform variable named "Target", or this cast fails.
            GameObject go = GameObject.Instantiate(AircraftPrefab, new Vector3(spawnPos.x, cam.position.y + 20.0f, spawnPos.z), spawnRotation);
            ((SharedTransform)go.GetComponent<BehaviorTree>().GetVariable("Target")).Value = currentTarget;
        }
    }

    /// <summary>
    /// Looks for Health on the transform, then on its parents. A null transform, or one with no
    /// Health, counts as dead.
    /// </summary>
    public static bool TargetDead(Transform trans)
    {
        if (trans != null)
        {
            Health health = trans.GetComponent<Health>();
            if (health == null)
                health = trans.GetComponentInParent<Health>();

            if (health != null)
                return !health.IsAlive();
        }

        return true;
    }

    /// <summary>
    /// Returns the transform of the living, non-player Health whose collider lies farthest ahead
    /// along the camera's forward axis within radius. Returns null if no collider qualifies.
    /// </summary>
    public static Transform FindClosedTarget(Transform player, float radius = 50.0f)
    {
        Transform result = null;

        var cols = Physics.OverlapSphere(player.position, radius);
        float dist = float.MaxValue;

        for (int i = 0; i < cols.Length; i++)
        {
            Health health = cols[i].GetComponentInParent<Health>();
            if (health == null || !health.IsAlive() || health is PlayerHealth)
                continue;

            // d is the negated forward offset. Colliders 30 and 10 units ahead give -30 and -10,
            // so the one 30 units ahead wins.
            float d = Vector3.Dot(player.position - cols[i].transform.position, Camera.main.transform.rotation * Vector3.forward);
            if (d < dist)
            {
                dist = d;
                result = health.transform;
            }
        }

        return result;
    }
}
