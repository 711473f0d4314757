/*
 * Converts normalized 0-to-1 stat factors into concrete vehicle values by linear interpolation
 * between fixed MIN and MAX constants. PassVehicleSpeed writes driving parameters onto a
 * VehicleController on the same object if one exists. The getters return armor and damage values
 * for callers to use.
 */
using UnityEngine;
using EVP;

public class SetVehicleStats : MonoBehaviour {
    private const float MIN_SPEED = 5f;
    private const float MAX_SPEED = 15f;

    private const float TIRE_GRIP_MIN = 1.5f;
    private const float TYRE_GRIP_MAX = 3.0f;

    private const float BRAKE_FORCE_MIN = 20000f;
    private const float BRAKE_FORCE_MAX = 60000f;

    private const float STEERING_LIMIT_MIN = 2f;
    /// <summary>
    /// The steering limit at the MAX end (1.1) is lower than at the MIN end (2), so the limit ratio
    /// falls as vehicleSpeed rises.
    /// </summary>
    private const float STEERING_LIMIT_MAX = 1.1f;

    private const float ANTI_ROLL_MIN = 0.2f;
    private const float ANTI_ROLL_MAX = 0.5f;

    private const float MIN_ARMOR = 35f;
    private const float MAX_ARMOR = 95f;

    private const float MIN_PRIMARY_DAMAGE = 35f;
    private const float MAX_PRIMARY_DAMAGE = 150f;

    private const float MIN_AUTOMATIC_DAMAGE = 12f;
    private const float MAX_AUTOMATIC_DAMAGE = 55f;

    public const float MAX_AIRSTRIKE = 600f;

    public void PassVehicleSpeed(float vehicleSpeed)
    {
        VehicleController veh = GetComponent<VehicleController>();
        if (veh != null)
        {
            // At vehicleSpeed 0.5, both forward and reverse top speed are 5 + 10 × 0.5 = 10.
            veh.maxSpeedForward = MIN_SPEED + ((MAX_SPEED - MIN_SPEED) * vehicleSpeed);
            veh.maxSpeedReverse = MIN_SPEED + ((MAX_SPEED - MIN_SPEED) * vehicleSpeed);
            // Friction is MIN plus MIN scaled by the factor. It gives 1.5 at 0 and 3.0 at 1, the
            // same range as TIRE_GRIP_MIN to TYRE_GRIP_MAX. For example, 0.5 gives 2.25.
            veh.tireFriction = TIRE_GRIP_MIN + (TIRE_GRIP_MIN*vehicleSpeed);
            // At 0.5, this gives 40000 brake force, a 1.55 steering ratio and 0.35 anti-roll.
            veh.maxBrakeForce = BRAKE_FORCE_MIN + (BRAKE_FORCE_MAX - BRAKE_FORCE_MIN)*vehicleSpeed;
            veh.steeringLimitRatio = STEERING_LIMIT_MIN + ((STEERING_LIMIT_MAX - STEERING_LIMIT_MIN)*vehicleSpeed);
            veh.antiRoll = ANTI_ROLL_MIN + ((ANTI_ROLL_MAX - ANTI_ROLL_MIN)*vehicleSpeed);
        }
    }

    public float GetArmor(float factor)
    {
        // A factor of 0.5 gives 35 + 60 × 0.5 = 65 armor. Factors outside 0 to 1 extrapolate
        // rather than clamp.
        return MIN_ARMOR + (MAX_ARMOR - MIN_ARMOR)*factor;
    }

    public float GetPrimaryDamage(float factor)
    {
        // A factor of 0.5 gives 35 + 115 × 0.5 = 92.5.
        return MIN_PRIMARY_DAMAGE + (MAX_PRIMARY_DAMAGE - MIN_PRIMARY_DAMAGE)*factor;
    }

    public float GetAutomaticDamage(float factor)
    {
        // A factor of 0.5 gives 12 + 43 × 0.5 = 33.5.
        return MIN_AUTOMATIC_DAMAGE + (MAX_AUTOMATIC_DAMAGE - MIN_AUTOMATIC_DAMAGE)*factor;
    }
}
