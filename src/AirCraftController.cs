/*
 * Flies an object by moving its transform directly in each physics step. FixedUpdate steers toward
 * a heading vector, then advances along the current forward direction. The turn methods only set
 * the direction that Turn applies on every step. HeadUp hands rotation over to a DOTween pitch-up
 * by stopping heading tracking.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Control the AirCraft Bank heading.
/// </summary>
public class AirCraftController : MonoBehaviour
{
    //attach to an object to control a directable object directable not directional
    Vector3 heading;
    float currentBanking;
    Vector3 currentVelocity;
    public float MaxVelocity = 5.0f;
    public float BankingLimit = 12;
    public float BankingSpeed = 50;
    float CurrentBankingSpeed = 50;
    public float Throttle = 1f;
    public float MaxThrottle = 0.7f;
    public float MinThrottle = 0.4f;
    public float Acceleration = 10f;
    BankDirection currentDirection = BankDirection.None;
    BankDirection LastDirection = BankDirection.None;
    void Start()
    {
        heading = transform.forward;
    }
    void FixedUpdate()
    {
        Turn(currentDirection);
        heading.Normalize();
        // Velocity gains one unit of forward and is then scaled by Throttle, settling where v = (v
        // + 1) × Throttle. For example, Throttle 0.5 gives 0.5, 0.75 and so on toward 1, and 0.7
        // gives about 2.33. No deltaTime is applied, so speed is measured per fixed step.
        currentVelocity += transform.forward;
        currentVelocity *= Throttle;
        if (currentVelocity.sqrMagnitude > MaxVelocity * MaxVelocity)

        {
            currentVelocity.Normalize();
            currentVelocity *= MaxVelocity;
        }
        transform.position += currentVelocity;
    }

    private void Turn(BankDirection direction)
    {
        switch (direction)
        {
            case BankDirection.Left:
                // Inside FixedUpdate, Time.deltaTime is the fixed timestep. The banking speed
                // ramps up by 600 per second from the BankingSpeed value that TurnLeft or
                // TurnRight set.
                CurrentBankingSpeed += Time.deltaTime * 600;
                currentBanking += -CurrentBankingSpeed * Time.deltaTime;
                // The slerp midpoint is the heading yawed by half the angle, and adding it to the
                // heading turns the sum by about a quarter. Example: BankingSpeed 50 with a 0.02 s
                // step yaws 1°, so the heading moves about 0.25°.
                heading += Vector3.Slerp(Quaternion.Euler(0, -BankingSpeed * Time.deltaTime, 0) * heading, heading, 0.5f);
                break;
            case BankDirection.Right:
                CurrentBankingSpeed += Time.deltaTime * 600;
                currentBanking += CurrentBankingSpeed * Time.deltaTime;
                heading += Vector3.Slerp(Quaternion.Euler(0, BankingSpeed * Time.deltaTime, 0) * heading, heading, 0.5f);
                break;
            case BankDirection.None:
                break;
        }
        if (!headingUp)
        {
            Quaternion FromToFuture;
   
                FromToFuture = Quaternion.FromToRotation(transform.forward, heading);
         
            // The target is the current rotation turned onto heading; each step goes 0.9 of the way
            // there.
            transform.rotation = Quaternion.Slerp(FromToFuture * transform.rotation, transform.rotation, 0.1f);

        }
    }

    /// <summary>
    /// Clamps currentBanking into [-BankingLimit, BankingLimit]. With the default 12, 15 becomes 12
    /// and -20 becomes -12.
    /// </summary>
    private void LimitBanking(out float v)
    {
        //banking clamping
        v = currentBanking <= BankingLimit ? currentBanking : BankingLimit;
        v = v >= -BankingLimit ? v : -BankingLimit;
    }

    private bool WithinTurnHeading()
    {
        
        return Vector3.Angle(transform.forward,heading)< BankingLimit;
    }

    public void TurnLeft()
    {
        // Resets the banking speed so each new turn restarts its ramp. LastDirection keeps the
        // direction being replaced.
        CurrentBankingSpeed = BankingSpeed;
        LastDirection = currentDirection;
        currentDirection = BankDirection.Left;
    }
    public void TurnRight()
    {
        CurrentBankingSpeed = BankingSpeed;
        LastDirection = currentDirection;
        currentDirection = BankDirection.Right;
    }
    public void HeadForward()
    {
        LastDirection = currentDirection;
        currentDirection = BankDirection.None;
    }

    bool headingUp = false;

    public void HeadUp()
    {
        headingUp = true;
        // Pitches up 45 degrees in local space over 5 seconds. Nothing in this class sets
        // headingUp back to false.
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(-45, 0, 0), 5, RotateMode.FastBeyond360);
    }

    public void Accelerate()
    {
        // Throttle changes by Acceleration per second within [MinThrottle, MaxThrottle], so the
        // serialized start value of 1 drops to at most 0.7 on the first call.
        Throttle = Mathf.Clamp(Throttle + Acceleration * Time.deltaTime, MinThrottle, MaxThrottle);
    }

    public void DeAccelerate()
    {
        Throttle = Mathf.Clamp(Throttle - Acceleration * Time.deltaTime, MinThrottle, MaxThrottle);
    }
}
