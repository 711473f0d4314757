using UnityEngine;

/// <summary>
/// One turret of a Fireable. The turret turns around its parent's up axis and, when it may pitch,
/// raises the barrels. Rotation is limited to RotationSpeed, so callers rotate every frame and use
/// the returned value to know when the aim is reached.
/// </summary>
public class Gun : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// A locked gun keeps its pose and ignores every rotation.
    /// </summary>
    public bool LockRotation { get; set; }

    public bool CanPitch
    {
        get { return canPitch; }
        set { canPitch = value; }
    }

    #endregion

    #region Variables

    public Transform[] FirePositions = new Transform[0];
    public GameObject[] Barrels = new GameObject[0];

    [Header("Rotation")]
    public Transform Turret;
    public Transform PitchPivot;
    public float RotationSpeed = 90f;
    public float MinPitch = -5f;
    public float MaxPitch = 45f;

    [SerializeField]
    private bool canPitch;

    private float lastFireTime = float.NegativeInfinity;

    private const float AIM_TOLERANCE = 1f;

    #endregion

    #region Unity Lifecycle

    void Awake()
    {
        if (Turret == null)
        {
            Turret = transform;
        }
    }

    #endregion

    #region Methods

    public void Fire()
    {
        lastFireTime = Time.time;
    }

    /// <summary>
    /// True once cooldown seconds have passed since the last shot.
    /// </summary>
    public bool CanAttack(float cooldown)
    {
        return Time.time - lastFireTime >= cooldown;
    }

    /// <summary>
    /// Turns toward the world yaw angle; true when it points there.
    /// </summary>
    public bool Rotate(float yaw)
    {
        return RotateTowards(Quaternion.Euler(0, yaw, 0) * Vector3.forward);
    }

    /// <summary>
    /// Turns toward the forward direction of rotation, taken in the parent's space when
    /// localRotation is set.
    /// </summary>
    public bool Rotate(Quaternion rotation, bool localRotation)
    {
        Vector3 direction = rotation * Vector3.forward;
        if (localRotation && Turret.parent != null)
        {
            direction = Turret.parent.TransformDirection(direction);
        }
        return RotateTowards(direction);
    }

    public bool LockOnTarget(Transform target)
    {
        if (target == null)
        {
            return false;
        }
        return RotateTowards(target.position - Turret.position);
    }

    /// <summary>
    /// Casts a ray from the first fire position to the target; true when nothing in layerMask is
    /// in between.
    /// </summary>
    public bool CanHitTarget(Transform target, LayerMask layerMask)
    {
        if (target == null)
        {
            return false;
        }

        Vector3 origin = (FirePositions.Length > 0 && FirePositions[0] != null) ? FirePositions[0].position : transform.position;
        Vector3 direction = target.position - origin;
        RaycastHit hit;
        if (Physics.Raycast(new Ray(origin, direction), out hit, direction.magnitude, layerMask))
        {
            return hit.transform.root == target.root;
        }
        return true;
    }

    /// <summary>
    /// Yaw on Turret around its parent's up axis, pitch on PitchPivot within MinPitch..MaxPitch.
    /// </summary>
    private bool RotateTowards(Vector3 worldDirection)
    {
        if (LockRotation)
        {
            return false;
        }

        Transform parent = Turret.parent;
        Vector3 localDirection = (parent != null) ? parent.InverseTransformDirection(worldDirection) : worldDirection;
        float yaw = Mathf.Atan2(localDirection.x, localDirection.z) * Mathf.Rad2Deg;

        Quaternion yawRotation = Quaternion.Euler(0, yaw, 0);
        Turret.localRotation = Quaternion.RotateTowards(Turret.localRotation, yawRotation, RotationSpeed * Time.deltaTime);
        bool reached = Quaternion.Angle(Turret.localRotation, yawRotation) < AIM_TOLERANCE;

        if (CanPitch && PitchPivot != null)
        {
            float flat = new Vector2(localDirection.x, localDirection.z).magnitude;
            float pitch = Mathf.Clamp(Mathf.Atan2(localDirection.y, flat) * Mathf.Rad2Deg, MinPitch, MaxPitch);
            // A positive x angle lowers the barrels, so the elevation is negated.
            Quaternion pitchRotation = Quaternion.Euler(-pitch, 0, 0);
            PitchPivot.localRotation = Quaternion.RotateTowards(PitchPivot.localRotation, pitchRotation, RotationSpeed * Time.deltaTime);
            reached &= Quaternion.Angle(PitchPivot.localRotation, pitchRotation) < AIM_TOLERANCE;
        }

        return reached;
    }

    #endregion
}
