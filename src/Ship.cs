/*
 * Base class for ship movement that subclasses drive by setting steer, throttle and brake inputs
 * and then calling Navigation. Navigation eases the current speed and turn rate toward targets
 * derived from those inputs and rotates the transform around Y, then clears the inputs. Subclasses
 * therefore have to set the inputs again before every call. OnSpeedChanged is a hook for
 * subclasses, and SetShipSize stores the size and reports it to EventManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ship : MonoBehaviour
{
    #region Properties

    public Rigidbody Rigidbody { get; protected set; }
    public float ShipSize { get; protected set; }
    public float CurrentSpeed { get { return currentSpeed; } }

    #endregion

    #region Variables

    [Header("Ship Movement")]
    public float Speed;
    public float Acceleration;
    public float RotationSpeed;

    protected float steerInput;
    protected float throttleInput;
    protected float brakeInput;

    protected float currentSpeed;
    protected float currentRotation;
    protected float speedIncrease;

    #endregion

    #region Unity Lifecycle

    protected virtual void OnEnable()
    {
        // The Rigidbody is fetched on every enable. Subclasses overriding OnEnable need to call
        // base to keep it set.
        Rigidbody = GetComponent<Rigidbody>();
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void Start ()
    {
    }


    protected virtual void Update()
    {
    }

    protected virtual void FixedUpdate()
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Adds amount to Speed until ResetSpeedIncrease runs after time seconds. A pending earlier reset still
    /// runs and clears any newer boost.
    /// </summary>
    protected void IncreaseSpeed(float amount, float time)
    {
        speedIncrease = amount;

        Invoke("ResetSpeedIncrease", time);
    }

    void ResetSpeedIncrease()
    {
        speedIncrease = 0;
    }

    protected virtual void Navigation()
    {
        // For example, Speed 10, a boost of 5 and full throttle give a target of 15. Full brake
        // with no throttle gives -15, which is reverse.
        float targetSpeed = (Speed + speedIncrease) * (throttleInput - brakeInput);
        if (this.currentSpeed != targetSpeed)
        {
            float accel = Acceleration;
            // When slowing down without braking, acceleration is 0, so MoveTowards leaves the
            // speed unchanged and the ship holds its speed after throttle is released.
            if (this.currentSpeed > targetSpeed && brakeInput == 0)
                accel = 0;

            this.currentSpeed = Mathf.MoveTowards(this.currentSpeed, targetSpeed, Time.deltaTime * accel);
            this.OnSpeedChanged();
        }

        var percentOfSpeed = this.currentSpeed / Speed;
        // Turning never drops below 40% strength. For example, at half speed, percentOfSpeed 0.5
        // gives 0.9, and steerInput 1 with RotationSpeed 30 gives a target of 27.
        var easeOutRotation = Mathf.Clamp01(0.4f + Mathf.Abs(percentOfSpeed));
        // The sign flips steering when moving backwards. A ship that is not moving uses -1, so it
        // turns the same way as in reverse.
        var targetRotation = RotationSpeed * steerInput * easeOutRotation * (percentOfSpeed != 0 ? Mathf.Sign(percentOfSpeed) : -1);
        if (targetRotation != currentRotation)
        {
            this.currentRotation = Mathf.MoveTowards(this.currentRotation, targetRotation, Time.deltaTime * RotationSpeed);
        }

        Vector3 rot = Vector3.up * Time.deltaTime * currentRotation;
        transform.Rotate(rot);

        // The inputs are consumed each call and are 0 until a subclass sets them again.
        steerInput = 0;
        this.throttleInput = 0;
        this.brakeInput = 0;
    }

    protected virtual void OnSpeedChanged()
    {
    }

    public void SetShipSize(float size)
    {
        ShipSize = size;
        EventManager.RegisterShipSize(transform, ShipSize);
    }

    #endregion
}
