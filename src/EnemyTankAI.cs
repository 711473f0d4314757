/*
 * Turns a NavMeshAgent's desired velocity into steering, throttle and brake inputs for a vehicle
 * controller, and backs the tank up when its front hits something. Update runs Navigation every
 * frame and pins the agent to the tank's origin. Front and rear box sensors toggle reverse flags,
 * which Navigation applies as sign flips. A timed DOTween call ends reversing once the front is
 * clear.
 */
using EVP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using DG.Tweening;
using UnityEngine.SocialPlatforms;

public class EnemyTankAI : Enemy
{
    [Header("Input debug")]
    public bool showDebug;

    public bool ReverseThrottle;
    public bool ReverseSteering;

    [Header("Collision")]
    public LayerMask Layer;
    public BoxCollisionEvents FrontCollision;
    public BoxCollisionEvents BackCollision;


    [Space]
    public NavMeshAgent Navigator;
    public VehicleController VehicleController;

    protected Tween _drivingBackDelay;

    [Header("Sharp Turn Brake")]
    public bool CanBrakeSharpTurns = true;
    public float SharpTurnBrake = 15;

    [Header("Drive backwards if stuck")]
    public bool DriveBackwardsIfStuck = true;
    public float DriveBackwardsTime = 1;
    public bool Drivebackwards { get; protected set; }

    void Awake()
    {
        if(VehicleController == null)
        {
            VehicleController = GetComponent<VehicleController>();
        }

        if(Navigator == null)
        {
            Navigator = GetComponent<NavMeshAgent>();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        FrontCollision.OnCollision.AddListener(OnCollisionFront);
        BackCollision.OnCollision.AddListener(OnCollisionBack);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        FrontCollision.OnCollision.RemoveListener(OnCollisionFront);
        BackCollision.OnCollision.RemoveListener(OnCollisionBack);
        ResetTank();
    }

    void OnDestroy()
    {
        if(Navigator.isOnNavMesh)
            Navigator.Stop();
    }

    protected override void Update()
    {
        base.Update();
        Navigation();

        Navigator.transform.localPosition = Vector3.zero;
    }


    protected override void Navigation()
    {
        if (showDebug)
        {
            var lineOrigin = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z);
            Debug.DrawRay(lineOrigin, Vector3.Normalize(Navigator.desiredVelocity) * 2);
        }

        float dist2D = Math3D.DistanceXZ(Navigator.desiredVelocity);

        // Rotating -left gives the tank's right, so steering is the cosine between the path and
        // right. It is +1 for a path straight to the right, and 0 for straight ahead or a zero
        // desired velocity.
        steerInput = Vector3.Dot(Vector3.Normalize(Navigator.desiredVelocity), transform.rotation * -Vector3.left);
        steerInput *= !ReverseSteering ? 1 : -1;
        VehicleController.steerInput = steerInput;

        // Below 0.2 horizontal desired speed the agent counts as arrived, giving full brake and
        // zero throttle.
        brakeInput = dist2D < 0.2f ? 1 : 0;
        VehicleController.brakeInput = brakeInput;

        float angle = Vector3.Dot(Vector3.Normalize(Navigator.desiredVelocity), transform.rotation * Vector3.forward);

        float newThrottle = dist2D < 0.2f ? 0 : 1;

        // A negative dot means the path lies behind the tank. Above SharpTurnBrake speed the
        // throttle is cut. Slower than that, it eases from 1 toward 0.5, reaching 0.5 for a path
        // directly behind.
        if (angle < 0f && CanBrakeSharpTurns)
        {
            if(VehicleController.speed > SharpTurnBrake)
            {
                newThrottle = 0;
            }
            else
            {
                newThrottle = Mathf.Lerp(1, 0.5f, Mathf.Abs(angle));
            }
        }

        throttleInput = newThrottle;
        throttleInput *= !ReverseThrottle ? 1 : -1;
        VehicleController.throttleInput = throttleInput;
    }

    protected void OnCollisionFront(Collider collision, bool entered)
    {
        // The mask test is true when the collider's layer is already in Layer, so those layers,
        // and triggers, never start reversing.
        if (!DriveBackwardsIfStuck || Layer.value == (Layer.value | (1 << collision.gameObject.layer)) || collision.isTrigger) return;

        if (entered)
        {
            StartDrivingBack();
        }
        else
        {
            // Reversing continues for DriveBackwardsTime after front contact ends, unless a rear
            // hit ends it sooner.
            _drivingBackDelay = DOVirtual.DelayedCall(DriveBackwardsTime, ResetDrivingBack);
        }
    }

    protected void OnCollisionBack(Collider collision, bool entered)
    {
        // Reversing ends as soon as the rear hits something not on a layer of the Layer mask.
        if (!DriveBackwardsIfStuck || Layer.value == (Layer.value | (1 << collision.gameObject.layer))) return;

        if (entered)
        {
            ResetDrivingBack();
        }
    }

    protected void StartDrivingBack()
    {
        ReverseThrottle = true;
        ReverseSteering = true;
        Drivebackwards = true;
    }

    protected void ResetDrivingBack()
    {
        ReverseThrottle = false;
        ReverseSteering = false;
        Drivebackwards = false;

        // Killing the pending call keeps a scheduled reset from firing after the rear sensor has
        // already ended reversing.
        if(_drivingBackDelay != null)
        {
            _drivingBackDelay.Kill();
        }
    }

    public void SetNavAgentPriority(int prio)
    {
        Navigator.avoidancePriority = prio;
    }

    /// <summary>
    /// Leaves the vehicle at zero throttle and full brake. OnDisable calls this so a disabled tank
    /// is left braking.
    /// </summary>
    public void ResetTank()
    {
        VehicleController.throttleInput = 0;
        VehicleController.brakeInput = 1;
    }
}
