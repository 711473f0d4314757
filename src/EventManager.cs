/*
 * Static publish/subscribe hub: each static event has a static method that raises it only when a
 * listener is attached, so raising with no listeners does nothing. Notifications pass one value or
 * none. Requests come in two forms: Func events, whose raise method returns the last listener's
 * result or a fixed default, and events that carry a callback which listeners call to answer, so
 * with no listener the callback never runs. Because the events are static, a subscriber stays
 * referenced across scene loads until it removes its handler, as LoadInScenes does in OnDestroy.
 * An exception thrown by one listener stops the later listeners and reaches the raiser.
 */
using System;
using UnityEngine;

/// <summary>
/// Game-wide events. Each event is raised through the static method beside it, so a raiser never
/// needs to know who listens. Requests return the answer of the last listener, or a default when
/// nobody listens.
/// </summary>
public static class EventManager
{
    /// <summary>
    /// Signal with no payload, for events that only announce that something happened.
    /// </summary>
    public delegate void Event();
    /// <summary>
    /// One-argument signal whose type parameter is the payload, such as a Transform for units or a
    /// float for input values.
    /// </summary>
    public delegate void GenericDelegate<T>(T item);

    #region Units and registration

    /// <summary>
    /// Registration events carry the unit's Transform so listeners can track players, enemies,
    /// allies, agents and destinations; OnUnregisterDestination is the only removal event among
    /// them.
    /// </summary>
    public static event GenericDelegate<Transform> OnRegisterPlayer;
    public static event GenericDelegate<Transform> OnRegisterEnemy;
    public static event GenericDelegate<Transform> OnRegisterAlly;
    public static event GenericDelegate<Transform> OnRegisterNavAgent;
    public static event GenericDelegate<Transform> OnRegisterTargetEnemy;
    public static event GenericDelegate<Transform> OnRegisterDestination;
    public static event GenericDelegate<Transform> OnUnregisterDestination;
    /// <summary>
    /// Carries the ship's Transform together with a size value, raised through RegisterShipSize.
    /// </summary>
    public static event Action<Transform, float> OnRegisterShipSize;

    /// <summary>
    /// Each raise method checks for a listener first, because invoking a null event throws a
    /// NullReferenceException.
    /// </summary>
    public static void RegisterPlayer(Transform item)
    {
        if (OnRegisterPlayer != null)
            OnRegisterPlayer(item);
    }

    public static void RegisterEnemy(Transform item)
    {
        if (OnRegisterEnemy != null)
            OnRegisterEnemy(item);
    }

    public static void RegisterAlly(Transform item)
    {
        if (OnRegisterAlly != null)
            OnRegisterAlly(item);
    }

    public static void RegisterNavAgent(Transform item)
    {
        if (OnRegisterNavAgent != null)
            OnRegisterNavAgent(item);
    }

    public static void RegisterTargetEnemy(Transform item)
    {
        if (OnRegisterTargetEnemy != null)
            OnRegisterTargetEnemy(item);
    }

    public static void RegisterDestination(Transform item)
    {
        if (OnRegisterDestination != null)
            OnRegisterDestination(item);
    }

    public static void UnregisterDestination(Transform item)
    {
        if (OnUnregisterDestination != null)
            OnUnregisterDestination(item);
    }

    public static void RegisterShipSize(Transform item, float size)
    {
        if (OnRegisterShipSize != null)
            OnRegisterShipSize(item, size);
    }

    #endregion

    #region Kills and deaths

    /// <summary>
    /// Kill events pass the destroyed unit's Transform, while OnPlayerKilled carries no payload.
    /// </summary>
    public static event GenericDelegate<Transform> OnEnemyKilled;
    public static event GenericDelegate<Transform> OnAllyKilled;
    public static event GenericDelegate<Transform> OnAgentKilled;
    public static event Event OnPlayerKilled;

    public static void EnemyKilled(Transform item)
    {
        if (OnEnemyKilled != null)
            OnEnemyKilled(item);
    }

    public static void AllyKilled(Transform item)
    {
        if (OnAllyKilled != null)
            OnAllyKilled(item);
    }

    public static void PlayerKilled()
    {
        if (OnPlayerKilled != null)
            OnPlayerKilled();
    }

    #endregion

    #region Spawning and pooling

    /// <summary>
    /// DropPickup passes the world position where the pickup is dropped.
    /// </summary>
    public static event GenericDelegate<Vector3> OnDropPickup;
    /// <summary>
    /// Func events act as requests: a multicast Func returns the result of the last handler in its
    /// invocation list, so with two spawners subscribed both run but only the later one's object
    /// reaches the caller.
    /// </summary>
    public static event Func<Transform, Transform> OnRequestRandomEnemy;
    public static event Func<GameObject, GameObject> OnRequestSpawnProjectile;
    public static event GenericDelegate<GameObject> OnDespawnProjectile;
    public static event Func<GameObject, GameObject> OnRequestEnemy;
    public static event GenericDelegate<Transform> OnShipRecycle;

    public static void DropPickup(Vector3 position)
    {
        if (OnDropPickup != null)
            OnDropPickup(position);
    }

    /// <summary>
    /// Returns a spawned copy of the prefab, or null when no spawner listens.
    /// </summary>
    public static GameObject RequestSpawnProjectile(GameObject prefab)
    {
        if (OnRequestSpawnProjectile != null)
            return OnRequestSpawnProjectile(prefab);

        // Callers must handle null here, since nothing is spawned when no spawner is subscribed.
        return null;
    }

    public static void DespawnProjectile(GameObject item)
    {
        if (OnDespawnProjectile != null)
            OnDespawnProjectile(item);
    }

    /// <summary>
    /// Returns a spawned copy of the prefab, or null when no spawner listens.
    /// </summary>
    public static GameObject RequestEnemy(GameObject prefab)
    {
        if (OnRequestEnemy != null)
            return OnRequestEnemy(prefab);

        return null;
    }

    public static void ShipRecycle(Transform item)
    {
        if (OnShipRecycle != null)
            OnShipRecycle(item);
    }

    #endregion

    #region Player

    /// <summary>
    /// Unanswered player requests return null, 1 or 0, so callers read them as no player, neutral
    /// difficulty and no special damage.
    /// </summary>
    public static event Func<Transform> OnRequestPlayer;
    public static event Func<float> OnRequestDifficulty;
    public static event Func<SpecialType, float> OnRequestSpecialDamage;
    public static event GenericDelegate<float> OnPlayerSpeedChanged;
    public static event GenericDelegate<float> OnPlayerHealthChanged;
    public static event GenericDelegate<float> OnGunsFired;

    public static Transform RequestPlayer()
    {
        if (OnRequestPlayer != null)
            return OnRequestPlayer();

        return null;
    }

    /// <summary>
    /// The strength modifier for enemies; 1 when no mission listens.
    /// </summary>
    public static float RequestDifficulty()
    {
        // For example, listeners returning 1.2 and then 1.5 give the caller 1.5.
        if (OnRequestDifficulty != null)
            return OnRequestDifficulty();

        return 1f;
    }

    public static float RequestSpecialDamage(SpecialType type)
    {
        if (OnRequestSpecialDamage != null)
            return OnRequestSpecialDamage(type);

        // With no listener, callers receive 0 as the special damage.
        return 0f;
    }

    public static void PlayerSpeedChanged(float speed)
    {
        if (OnPlayerSpeedChanged != null)
            OnPlayerSpeedChanged(speed);
    }

    /// <summary>
    /// Health as a fraction of the start health.
    /// </summary>
    public static void PlayerHealthChanged(float fraction)
    {
        // For example, 40 health left of a StartHealth of 100 is passed as 0.4.
        if (OnPlayerHealthChanged != null)
            OnPlayerHealthChanged(fraction);
    }

    public static void GunsFired(float value)
    {
        if (OnGunsFired != null)
            OnGunsFired(value);
    }

    #endregion

    #region Pickups and special powers

    /// <summary>
    /// Pickup passes the kind of pickup and its amount; the SpecialType events pass the power and
    /// an int count.
    /// </summary>
    public static event Action<PickupType, float> OnPickup;
    public static event Action<SpecialType, int> OnSpecialClick;
    public static event Action<SpecialType, int> OnSpecialUsed;
    /// <summary>
    /// Callback request: listeners answer by calling the supplied action with a SpecialType and an
    /// amount, and with no listener the action is never called.
    /// </summary>
    public static event GenericDelegate<Action<SpecialType, int>> OnRequestSpecialAmount;
    public static event GenericDelegate<float> OnUpdateSpecialTurretCooldown;
    public static event GenericDelegate<float> OnUpdateSpecialTurretDuration;
    public static event GenericDelegate<TurretType> OnSpecialTurretAvailable;
    public static event GenericDelegate<bool> OnSpecialTurretInRange;
    public static event Event OnSpecialTurretFire;

    public static void Pickup(PickupType type, float value)
    {
        if (OnPickup != null)
            OnPickup(type, value);
    }

    public static void SpecialClicked(SpecialType type, int amount)
    {
        if (OnSpecialClick != null)
            OnSpecialClick(type, amount);
    }

    public static void SpecialUsed(SpecialType type, int amount)
    {
        if (OnSpecialUsed != null)
            OnSpecialUsed(type, amount);
    }

    public static void SpecialTurreFire()
    {
        if (OnSpecialTurretFire != null)
            OnSpecialTurretFire();
    }

    public static void UpdateSpecialTurretCooldown(float value)
    {
        if (OnUpdateSpecialTurretCooldown != null)
            OnUpdateSpecialTurretCooldown(value);
    }

    public static void UpdateSpecialTurretDuration(float value)
    {
        if (OnUpdateSpecialTurretDuration != null)
            OnUpdateSpecialTurretDuration(value);
    }

    public static void SpecialTurretAvailable(TurretType type)
    {
        if (OnSpecialTurretAvailable != null)
            OnSpecialTurretAvailable(type);
    }

    public static void SpecialTurretInRange(bool inRange)
    {
        if (OnSpecialTurretInRange != null)
            OnSpecialTurretInRange(inRange);
    }

    #endregion

    #region Input

    public static event GenericDelegate<float> OnThrottleInputChanged;
    public static event GenericDelegate<float> OnBrakeInputChanged;
    public static event GenericDelegate<float> OnSteeringInputChanged;
    /// <summary>
    /// UpdateInput carries both axes in one Vector2, while the throttle, brake and steering events
    /// each carry a single float.
    /// </summary>
    public static event GenericDelegate<Vector2> OnInputChanged;
    public static event Event OnFireInput;
    public static event GenericDelegate<float> OnBoost;
    public static event GenericDelegate<float> OnXAccelerationChanged;
    public static event GenericDelegate<float> OnYAccelerationChanged;
    /// <summary>
    /// The Set events are distinct from the Changed events above, so a listener of
    /// OnXAccelerationChanged is not told about SetXAcceleration.
    /// </summary>
    public static event GenericDelegate<float> OnXAccelerationSet;
    public static event GenericDelegate<float> OnYAccelerationSet;

    public static void UpdateThrottleInput(float input)
    {
        if (OnThrottleInputChanged != null)
            OnThrottleInputChanged(input);
    }

    public static void UpdateBrakeInput(float input)
    {
        if (OnBrakeInputChanged != null)
            OnBrakeInputChanged(input);
    }

    public static void UpdateSteeringInput(float input)
    {
        if (OnSteeringInputChanged != null)
            OnSteeringInputChanged(input);
    }

    public static void UpdateInput(Vector2 input)
    {
        if (OnInputChanged != null)
            OnInputChanged(input);
    }

    public static void FireInput()
    {
        if (OnFireInput != null)
            OnFireInput();
    }

    public static void UpdateXAcceleration(float input)
    {
        if (OnXAccelerationChanged != null)
            OnXAccelerationChanged(input);
    }

    public static void UpdateYAcceleration(float input)
    {
        if (OnYAccelerationChanged != null)
            OnYAccelerationChanged(input);
    }

    public static void SetXAcceleration(float input)
    {
        if (OnXAccelerationSet != null)
            OnXAccelerationSet(input);
    }

    public static void SetYAcceleration(float input)
    {
        if (OnYAccelerationSet != null)
            OnYAccelerationSet(input);
    }

    #endregion

    #region Control setup

    /// <summary>
    /// Control setup requests pass a callback that listeners call with the saved setting as an int.
    /// </summary>
    public static event GenericDelegate<Action<int>> OnMovementControlSetup;
    public static event GenericDelegate<int> OnMovementSetupChanged;
    public static event GenericDelegate<Action<int>> OnRequestRotateControlSetup;
    public static event GenericDelegate<int> OnRotateControlSetupChanged;

    /// <summary>
    /// The callback receives the saved movement control (ThrottleType).
    /// </summary>
    public static void GetMovementControl(Action<int> callback)
    {
        // With no listener the callback is never invoked, so the caller must already hold a usable
        // default; with several listeners it can run several times.
        if (OnMovementControlSetup != null)
            OnMovementControlSetup(callback);
    }

    /// <summary>
    /// The callback receives the saved rotate control (ControlType).
    /// </summary>
    public static void GetCameraControl(Action<int> callback)
    {
        if (OnRequestRotateControlSetup != null)
            OnRequestRotateControlSetup(callback);
    }

    #endregion

    #region Camera and targeting

    /// <summary>
    /// Camera events pass yaw and pitch as floats and the aim position as a Vector2.
    /// </summary>
    public static event GenericDelegate<float> OnCameraYawChanged;
    public static event GenericDelegate<float> OnCameraPitchChanged;
    public static event GenericDelegate<Vector2> OnAimPositionChanged;
    public static event GenericDelegate<Transform> OnTargetChanged;
    public static event GenericDelegate<Transform> OnTargetLocked;
    public static event GenericDelegate<bool> OnToggleTargeting;
    /// <summary>
    /// Callback request for the targeting position; an unanswered request leaves the caller's
    /// callback uncalled.
    /// </summary>
    public static event GenericDelegate<Action<Vector2>> OnRequestTargettingLocation;
    public static event GenericDelegate<Action<Transform>> OnRequestTarget;

    public static void CameraYawChanged(float yaw)
    {
        if (OnCameraYawChanged != null)
            OnCameraYawChanged(yaw);
    }

    public static void CameraPitchChanged(float pitch)
    {
        if (OnCameraPitchChanged != null)
            OnCameraPitchChanged(pitch);
    }

    public static void AimPositionChanged(Vector2 position)
    {
        if (OnAimPositionChanged != null)
            OnAimPositionChanged(position);
    }

    public static void TargetChanged(Transform target)
    {
        if (OnTargetChanged != null)
            OnTargetChanged(target);
    }

    /// <summary>
    /// A null target means the lock is released.
    /// </summary>
    public static void TargetLocked(Transform target)
    {
        if (OnTargetLocked != null)
            OnTargetLocked(target);
    }

    public static void RequestTargettingPosition(Action<Vector2> callback)
    {
        if (OnRequestTargettingLocation != null)
            OnRequestTargettingLocation(callback);
    }

    #endregion

    #region Mission and menus

    /// <summary>
    /// Time-limit data is the limit, the time remaining and a description string;
    /// HideObjectiveTimeLimit carries no data.
    /// </summary>
    public static event Action<float, float, string> OnSetObjectiveTimeLimit;
    public static event Event OnHideObjectiveTimeLimit;
    public static event GenericDelegate<int> OnSetMission;
    public static event GenericDelegate<int> OnSetCampaign;
    public static event GenericDelegate<int> OnSetSpecialMission;
    public static event GenericDelegate<int> OnSetDifficulty;
    public static event Event OnMissionComplete;

    public static event Event OnLoadMenu;
    public static event Event OnLoadNextMission;
    public static event Event OnLoadNextSpecialMission;
    public static event Event OnRestartMission;
    public static event Event OnRestartEndless;
    public static event Event OnDifficultyCompleted;

    public static void SetObjectiveTimeLimit(float timeLimit, float remaining, string description)
    {
        if (OnSetObjectiveTimeLimit != null)
            OnSetObjectiveTimeLimit(timeLimit, remaining, description);
    }

    public static void HideObjectiveTimeLimit()
    {
        if (OnHideObjectiveTimeLimit != null)
            OnHideObjectiveTimeLimit();
    }

    /// <summary>
    /// LoadInScenes stores the mission, looks up the campaign whose level list holds it and clears
    /// the special and daily flags.
    /// </summary>
    public static void SetMission(int mission)
    {
        if (OnSetMission != null)
            OnSetMission(mission);
    }

    /// <summary>
    /// Campaign index from 0; campaign 1 is index 0.
    /// </summary>
    public static void SetCampaign(int campaign)
    {
        if (OnSetCampaign != null)
            OnSetCampaign(campaign);
    }

    /// <summary>
    /// LoadInScenes stores the number and marks the play as a special mission.
    /// </summary>
    public static void SetSpecialMission(int mission)
    {
        if (OnSetSpecialMission != null)
            OnSetSpecialMission(mission);
    }

    /// <summary>
    /// LoadInScenes clamps the value to 0..2, so 5 becomes Hard (2) and -1 becomes Easy (0).
    /// </summary>
    public static void SetDifficulty(int difficulty)
    {
        if (OnSetDifficulty != null)
            OnSetDifficulty(difficulty);
    }

    /// <summary>
    /// Raised by MissionEvents when a mission or special mission is won.
    /// </summary>
    public static void MissionComplete()
    {
        if (OnMissionComplete != null)
            OnMissionComplete();
    }

    /// <summary>
    /// LoadInScenes answers by clearing the daily flag and loading the menu scene alone, which
    /// replaces every loaded scene.
    /// </summary>
    public static void LoadMenu()
    {
        if (OnLoadMenu != null)
            OnLoadMenu();
    }

    /// <summary>
    /// LoadInScenes loads the menu when the current mission is at or past
    /// LevelManager.LastLevelIndex; otherwise it raises SetMission with the next number and then
    /// loads that mission.
    /// </summary>
    public static void LoadNextMission()
    {
        if (OnLoadNextMission != null)
            OnLoadNextMission();
    }

    public static void LoadNextSpecialMission()
    {
        if (OnLoadNextSpecialMission != null)
            OnLoadNextSpecialMission();
    }

    /// <summary>
    /// LoadInScenes reloads the current mission, or the current special mission when that flag is
    /// set.
    /// </summary>
    public static void RestartMission()
    {
        if (OnRestartMission != null)
            OnRestartMission();
    }

    /// <summary>
    /// LoadInScenes clears the special and daily flags and loads the Endless scenes on top of the
    /// level scene for mission 1.
    /// </summary>
    public static void RestartEndless()
    {
        if (OnRestartEndless != null)
            OnRestartEndless();
    }

    /// <summary>
    /// LoadInScenes handles this the same way as LoadMenu.
    /// </summary>
    public static void DifficultyCompleted()
    {
        if (OnDifficultyCompleted != null)
            OnDifficultyCompleted();
    }

    #endregion

    #region Endless waves

    /// <summary>
    /// Wave events pass the wave number, while the animation-finished events carry no payload.
    /// </summary>
    public static event GenericDelegate<int> OnWaveStart;
    public static event GenericDelegate<int> OnWaveClear;
    public static event GenericDelegate<int> OnWaveFailed;
    public static event Event OnWaveClearAnimationFinished;
    public static event Event OnWaveFailAnimationFinished;
    public static event Event OnEmergencyRepairShip;

    public static void WaveStart(int wave)
    {
        if (OnWaveStart != null)
            OnWaveStart(wave);
    }

    public static void WaveClear(int wave)
    {
        if (OnWaveClear != null)
            OnWaveClear(wave);
    }

    public static void WaveFailed(int wave)
    {
        if (OnWaveFailed != null)
            OnWaveFailed(wave);
    }

    public static void WaveClearAnimationFinished()
    {
        if (OnWaveClearAnimationFinished != null)
            OnWaveClearAnimationFinished();
    }

    public static void WaveFailAnimationFinished()
    {
        if (OnWaveFailAnimationFinished != null)
            OnWaveFailAnimationFinished();
    }

    #endregion
}
