/*
 * A Fireable that fires its special power when EventManager announces a matching SpecialType, with
 * damage scaled from the main gun's damage. Its projectiles come from
 * EventManager.RequestSpawnProjectile and are moved to a layer chosen by power type, and every
 * CanAttack check passes.
 */
using UnityEngine;
using WelbeVel.Utility;

public class SpecialFireable : Fireable
{
    [Header("Special Power variables")]
    public SpecialType SpecialPowerType;

    // Use this for initialization
    void OnEnable()
    {
        EventManager.OnSpecialUsed += EventManager_OnSpecialUsed;
        // This runs on every enable, so a damage value set by InitializeSpecial before the
        // component is enabled is replaced by 100.
        damage = 100;
    }

    private void OnDisable()
    {
        EventManager.OnSpecialUsed -= EventManager_OnSpecialUsed;
    }

    private void EventManager_OnSpecialUsed(SpecialType type, int amount)
    {
        if (type == SpecialPowerType)
        {
            FireSpecial();
        }
    }

    public void InitializeSpecial(float mainDamage)
    {
        // Torpedo deals 1.5 times mainDamage (40 gives 20 + 40 = 60) and Missile deals mainDamage
        // unchanged; other types keep their current damage.
        switch (SpecialPowerType)
        {
            case SpecialType.Torpedo:
                damage = .5f * mainDamage;
                damage += mainDamage;
                break;
            case SpecialType.Missile:
                damage = 1f * mainDamage;
                break;
        }
    }

    void FireSpecial()
    { 
        switch (SpecialPowerType)
        {
            case SpecialType.Torpedo:
                float distanceInFrontOfShip = 750;
                float spreadWidth = 50;

                Transform cam = Camera.main.transform;

                Vector3 cameraForward = Camera.main.transform.forward;

                // Three torpedoes aim 750 units ahead along the camera's flattened forward: one in
                // the centre and two offset 50 units to each side along the camera's right. The
                // flattened vector is not renormalised, so the 750 shrinks as the camera pitches.
                OnFireCommand(transform.position + (new Vector3(cameraForward.x, 0, cameraForward.z) * distanceInFrontOfShip + cam.right*spreadWidth), null, true);
                OnFireCommand(transform.position + new Vector3(cameraForward.x, 0, cameraForward.z) * distanceInFrontOfShip, null, true);
                OnFireCommand(transform.position + new Vector3(cameraForward.x, 0, cameraForward.z) * distanceInFrontOfShip - cam.right * spreadWidth, null, true);
                break;
            case SpecialType.Missile:
                OnFireCommand(transform.position, null, false);
                break;
        }
    }

    protected override GameObject SpawnProjectile()
    {
        GameObject shellGO = EventManager.RequestSpawnProjectile(shell);
        SetLayer(shellGO);
        return shellGO;
    }

    protected override void SetLayer(GameObject go)
    {
        string layerName = "SpecialPower";

        // Defaults to "SpecialPower"; only Missile projectiles go on the "EnemyDetection" layer.
        switch (SpecialPowerType)
        {
            case SpecialType.Torpedo:
                layerName = "SpecialPower";
                break;
            case SpecialType.Airstrike:
                layerName = "SpecialPower";
                break;
            case SpecialType.Missile:
                layerName = "EnemyDetection";
                break;
        }        

        go.SetLayerRecursively(LayerMask.NameToLayer(layerName));        
    }

    protected override bool CanAttack(Gun gun)
    {
        return true;
    }
}
