/*
 * Runs the shooting tutorial as a page sequence, calling Next() each time the player finishes a
 * step. Initialize runs 0.1 seconds after enabling: it finds the player, hides several HUD parts,
 * lends one of each empty special power and listens for fire input. Each step's handler removes
 * its own subscription and adds the next one, so the steps come in a fixed order and each advances
 * once: fire, change target, kill an enemy, use a special, use repair, then a 4-second wait before
 * the mission completes. On destroy or quit, the real power counts plus tutorial pickups are
 * written back.
 */
using DG.Tweening;
using UnityEngine;
using WelbeVel;

public class ShootingTutorial : UIPageSequence
{
    Player player;
    int targetCount;
    bool isMovingScreen;
    float screenTimer;
    /// <summary>
    /// Starting power counts. Each stays 1 when the account's count was empty and 1 was lent, and
    /// otherwise copies the real count.
    /// </summary>
    int flamethrowerCount = 1;
    int repairCount = 1;
    int airCount = 1;
    /// <summary>
    /// True when Initialize lent that power, in which case the restore writes 0 plus pickups
    /// instead of the lent 1.
    /// </summary>
    bool flamethrowerWasEmpty;
    bool repairWasEmpty;
    bool airWasEmpty;

    /// <summary>
    /// Pickups collected during the tutorial, added back on restore so they are kept.
    /// </summary>
    int pickupFlamethrower;
    int pickupAir;
    int pickupRepair;

    Health playerHealth;

    Transform target;

    Tween initializeCall;
    /// <summary>
    /// Set at the end of Initialize, and it guards the write-back in both OnDestroy and
    /// OnApplicationQuit.
    /// </summary>
    bool initialized;

    private void OnEnable()
    {
        initializeCall = DOVirtual.DelayedCall(0.1f, () =>
        {
            Initialize();
        });
    }

    private void OnDisable()
    {
        // Disabled or destroyed within the delay: the pending start is dropped, and OnEnable
        // schedules it again.
        initializeCall.Kill();
    }

    void Initialize()
    {
        Transform playerTrans = EventManager.RequestPlayer();

        if (playerTrans != null)
        {
            player = playerTrans.GetComponent<Player>();
        }
        if (player == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
                player = playerObj.GetComponent<Player>();
        }

        if (player == null)
        {
            Debug.LogError("Player is NULL in the ShootingTutorial");
        }
        

        DOVirtual.DelayedCall(0.1f, delegate ()
        {
            // Turns the camera to yaw 160 after another 0.1 seconds. This call is not stored, so
            // disabling doesn't cancel it.
            GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GameCamera>().yaw = 160f;
        });

        if (!player)
        {
            player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        }
        playerHealth = player.GetComponent<Health>();
        GUIInputController.Instance.TurnOffByName("MissionObjectives");
        GUIInputController.Instance.TurnOffByName("Status");
        GUIInputController.Instance.TurnOffByName("NewControls/Power-Ups");
        GUIInputController.Instance.TurnOffByName("NewControls/Pauze");
        GUIInputController.Instance.TurnOffByName("NewControls/Targetting/MissionTimeBG");
        GUIInputController.Instance.TurnOffByName("NewControls/Boost");
        GUIInputController.Instance.TurnOffByName("NewControls/Zoom");

        EventManager.OnPickup += OnPickUp;

        EventManager.OnFireInput += OnFired;

        // For example, 0 flamethrowers sets the account to 1 and sets flamethrowerWasEmpty, while
        // 3 leaves the account alone and copies 3 into flamethrowerCount.
        int currentFlamethrowerCount = Account.Instance.SpecialPowerAmounts[SpecialType.Flamethrower];
        if (currentFlamethrowerCount <= 0)
        {
            Account.Instance.SpecialPowerAmounts[SpecialType.Flamethrower] = 1;
            flamethrowerWasEmpty = true;
        }
        else
        {
            flamethrowerCount = Account.Instance.SpecialPowerAmounts[SpecialType.Flamethrower];
        }

        int currentRepairCount = Account.Instance.SpecialPowerAmounts[SpecialType.Repair];
        if (currentRepairCount <= 0)
        {
            Account.Instance.SpecialPowerAmounts[SpecialType.Repair] = 1;
            repairWasEmpty = true;
        }
        else
        {
            repairCount = Account.Instance.SpecialPowerAmounts[SpecialType.Repair];
        }

        int currentAirCount = Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike];
        if (currentAirCount <= 0)
        {
            Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike] = 1;
            airWasEmpty = true;
        }
        else
        {
            airCount = Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike];
        }

        // Set while the lent counts sit in the account, and both restore paths clear it again.
        Account.Instance.IgnoreSave = true;
        initialized = true;
    }

    private void OnPickUp(PickupType type, float amount)
    {
        switch (type)
        {
            case PickupType.Flamethrower:
                // Each pickup event counts as one, whatever its amount.
                pickupFlamethrower += 1;
                break;
            case PickupType.Airstrike:             
                pickupAir += 1;             
                break;

            case PickupType.Repair:
                pickupRepair += 1;
                break;
        }
        Debug.Log(type);
    }

    void OnFired()
    {
        Next();
        Debug.Log("Gun Fire!");
        EventManager.OnFireInput -= OnFired;
        EventManager.OnTargetChanged += OnTargetChanged;
    }

    void OnTargetChanged(Transform newTarget)
    {
        Next();
        Debug.Log("Targeted something!");
        EventManager.OnTargetChanged -= OnTargetChanged;
        EventManager.OnEnemyKilled += OnEnemyKilled;
    }

    void OnEnemyKilled(Transform enemy)
    {
        targetCount++;
        Debug.Log("Enemy Killed, total: " + targetCount);
        // The first kill already meets the threshold, so one kill advances the step.
        if (targetCount >= 1)
        {
            Next();
            ShowPowerUps();
            EventManager.OnEnemyKilled -= OnEnemyKilled;
            targetCount = 0;
            Debug.Log("All targets killed");
        }
    }

    void ShowPowerUps()
    {
        targetCount = 0;
        // Shows the power-up bar without Repair and hides Fire until ShowHealth turns both on
        // again.
        GUIInputController.Instance.TurnOnByName("NewControls/Power-Ups");
        GUIInputController.Instance.TurnOffByName("NewControls/Power-Ups/Repair");
        GUIInputController.Instance.TurnOffByName("NewControls/Fire");
        EventManager.OnSpecialUsed += OnSpecial;
        // ResetCount stays subscribed until OnDestroy, so every later special use, repair
        // included, rewrites that power's count.
        EventManager.OnSpecialUsed += ResetCount;
        EventManager.OnTargetChanged += OnCheckTarget;
    }

    void OnCheckTarget(Transform newTarget)
    {
       target = newTarget;
    }

    void ResetCount(SpecialType type, int amount)
    {
       switch (type)
        {
            case SpecialType.Flamethrower:
                // For example, with 1 lent flamethrower and 2 pickups, a use sets the account to 1
                // + 2 = 3.
                Account.Instance.SpecialPowerAmounts[SpecialType.Flamethrower] = flamethrowerCount + pickupFlamethrower;
                break;
            case SpecialType.Repair:
                Account.Instance.SpecialPowerAmounts[SpecialType.Repair] = repairCount + pickupRepair;
                break;
            case SpecialType.Airstrike:
                Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike] = airCount + pickupAir;
                break;
        }
    }

    void OnSpecial(SpecialType type, int amount)
    {
        targetCount++;
        Next();       

        EventManager.OnSpecialUsed -= OnSpecial;
        EventManager.OnTargetChanged -= OnCheckTarget;

        ShowHealth();
    }

    void ShowHealth()
    {
        GUIInputController.Instance.TurnOnByName("NewControls/Fire");
        GUIInputController.Instance.TurnOnByName("Status");
        GUIInputController.Instance.TurnOnByName("NewControls/Power-Ups/Repair");

        if (playerHealth != null)
        {
            // Sets health to half of StartHealth ahead of the repair step.
            playerHealth.SetHealth(playerHealth.StartHealth * 0.5f);
        }

        EventManager.OnSpecialUsed += OnRepair;
    }

    void OnRepair(SpecialType type, int amount)
    {
        // Other specials are ignored, so only a repair ends this step, and only once.
        if (type == SpecialType.Repair)
        {
            EventManager.OnSpecialUsed -= OnRepair;
            Next();
            // Next is called here and again in CallFinish, so the last page shows for 4 seconds
            // before the mission completes.
            DOVirtual.DelayedCall(4f, CallFinish);
        }
    }

    void CallFinish()
    {
        Next();
        MissionEvents.ExternalCompleteMission();
    }

    void Update()
    {
        if (playerHealth != null)
        {
            // Whenever health is under half of StartHealth, RecoverHealth is called with that
            // half, on every frame it stays under.
            if (playerHealth.CurrentHealth < playerHealth.StartHealth * 0.5f)
            {
                playerHealth.RecoverHealth((playerHealth.StartHealth * 0.5f));
            }

        }
    }

    void OnDestroy()
    {
        EventManager.OnSpecialUsed -= OnRepair;
        EventManager.OnSpecialUsed -= OnSpecial;
        EventManager.OnSpecialUsed -= ResetCount;
        EventManager.OnTargetChanged -= OnCheckTarget;
        EventManager.OnTargetChanged -= OnTargetChanged;
        EventManager.OnEnemyKilled -= OnEnemyKilled;
        EventManager.OnPickup -= OnPickUp;
        EventManager.OnFireInput -= OnFired;

        // Nothing was lent before Initialize ran, so the real counts stay as they are.
        if (!initialized)
            return;

        // Lent powers restore to 0 plus pickups. For example, a lent airstrike and 1 pickup give
        // 1, while a real 2 and 1 pickup give 3.
        Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike] = ((!airWasEmpty) ? airCount : 0) + pickupAir;

        Account.Instance.SpecialPowerAmounts[SpecialType.Flamethrower] = ((!flamethrowerWasEmpty) ? flamethrowerCount : 0) + pickupFlamethrower;

        Account.Instance.SpecialPowerAmounts[SpecialType.Repair] = ((!repairWasEmpty) ? repairCount : 0) + pickupRepair;

        Account.Instance.IgnoreSave = false;

        // Unlike OnApplicationQuit, this path also saves the restored counts.
        Account.Instance.Save();
    }

    void OnApplicationQuit()
    {
        // Same write-back as OnDestroy, but without the unsubscribes and without Save.
        if (!initialized)
            return;
        Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike] = ((!airWasEmpty) ? airCount : 0) + pickupAir;

        Account.Instance.SpecialPowerAmounts[SpecialType.Flamethrower] = ((!flamethrowerWasEmpty) ? flamethrowerCount : 0) + pickupFlamethrower;

        Account.Instance.SpecialPowerAmounts[SpecialType.Repair] = ((!repairWasEmpty) ? repairCount : 0) + pickupRepair;

        Account.Instance.IgnoreSave = false;
    }
}
