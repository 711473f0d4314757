/*
 * Chase camera for the player's vessel. Every LateUpdate, DoLogic eases the camera's yaw toward
 * the yaw field, puts the camera at the car's position raised by height, and then
 * SetCameraNormalPosition pushes it back along that heading. When ZoomDistance is nonzero, that
 * method switches to a zoomed mode that also moves the targetting crosshair. Update eases the tilt
 * and sets a speed-based field of view. A locked target from OnTargetLocked is stored for
 * DoLockLogic.
 */
using UnityEngine;

public class RCCCamera : MonoBehaviour
{
    [Header("Camera Properties")]
    public LayerMask LayerMask;
    public Transform playerCar;
    public Rigidbody playerRigid;
    private Camera cam;

    public Vector3 RotationOffset;
    public Vector3 CurrentMovementRotation;
    public float yaw;
    [HideInInspector]
    public float FieldOfView;

    private float tiltAngle;
    public float HitDistanceDamp = 1;
    protected float currentHitDistance;
    private Transform target;
    protected float lastYaw;

    public Targetting targetting;
    public Vector3 targettingPosition;
    private float currentHeight;
    private float defaultHeight;
    private float desiredHeight;

    /// <summary>
    /// Both offsets are static, so every instance shares the same values.
    /// </summary>
    public static float currentRotXOffset;
    private float defaultRotXOffset;
    public float ZoomDistance;
    public static float reverseOffset;

    public float distance = 6f;
    public float height = 2f;
    public float heightOffset = 0.75f;
    public float heightDamping = 2f;
    public float rotationDamping = 3f;
    public bool useSmoothRotation = true;
    public float minimumFOV = 50f;
    public float maximumFOV = 70f;
    public float maximumTilt = 15f;
    public float snapThreshold = 25f;
    float desiredRotXOffset = 3.0f;
    public float ZoomDamp = 10;

    protected virtual void OnEnable()
    {
        EventManager.OnTargetLocked += EventManager_OnTargetLock;
    }

    protected virtual void OnDisable()
    {
        EventManager.OnTargetLocked -= EventManager_OnTargetLock;
    }

    protected virtual void Start()
    {
        if (!playerRigid)
        {
            Init();
        }

        // Start reads targetting.Center, so targetting must be assigned before the first frame.
        currentHeight = defaultHeight = targetting.Center.position.y;
        currentRotXOffset = defaultRotXOffset = RotationOffset.x;
        // The zoomed-mode crosshair height is half the screen height in pixels.
        desiredHeight = Screen.height / 2;
        currentHitDistance = distance;
    }

    private void Init()
    {
        if (!playerCar)
        {
            return;
        }
        ForceSnap();
    }

    private void EventManager_OnTargetLock(Transform item)
    {
        if (item)
            target = item.root;
        else
            target = null;
    }

    protected virtual void Update()
    {
        if (!playerCar)
        {
            return;
        }
        // The tilt eases toward the car's sideways speed in its local space, clamped to ±35.
        tiltAngle = Mathf.Lerp(tiltAngle, Mathf.Clamp(-playerCar.InverseTransformDirection(playerRigid.velocity).x, -35f, 35f), Time.deltaTime * 2f);

        if (!cam)
            cam = GetComponent<Camera>();
        if (!cam)
            cam = GetComponentInChildren<Camera>();

        // A FieldOfView of 0 means the view follows speed, with t = speed × 3 / 150. With the
        // defaults, 25 units/s gives 60 and 50 units/s reaches the 70 maximum.
        if (FieldOfView == 0)
            cam.fieldOfView = Mathf.Lerp(minimumFOV, maximumFOV, playerRigid.velocity.magnitude * 3.0f / 150.0f);
        else
            cam.fieldOfView = FieldOfView;
    }

    public void ForceSnap()
    {
        if (!playerCar)
        {
            return;
        }
        if (!playerRigid && playerRigid != playerCar.GetComponent<Rigidbody>())
        {
            playerRigid = playerCar.GetComponent<Rigidbody>();
        }

        Quaternion currentRotation = Quaternion.Euler(0f, playerCar.eulerAngles.y, 0f);

        transform.position = playerCar.position;
        // The camera snaps to a point distance units behind the car along its yaw only. It sits at
        // the car's height plus height and looks at a point heightOffset above the car.
        transform.position -= currentRotation * Vector3.forward * distance;
        float cameraHeight = playerCar.position.y + height;
        transform.position = new Vector3(transform.position.x, cameraHeight, transform.position.z);
        transform.LookAt(new Vector3(playerCar.position.x, playerCar.position.y + heightOffset, playerCar.position.z));
        // The roll is zeroed after LookAt.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0f);
    }

    void LateUpdate()
    {
        DoLogic();
    }

    protected virtual void DoLogic()
    {
        if (!playerCar || !playerRigid)
        {
            return;
        }

        float wantedRotationAngle = yaw;
        float wantedHeight = playerCar.position.y + height;
        float currentRotationAngle = transform.eulerAngles.y;
        float cameraHeight = transform.position.y;
        if (useSmoothRotation)
            rotationDamping = Mathf.Lerp(0f, 3f, playerRigid.velocity.magnitude * 3f / 40f);
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
        cameraHeight = wantedHeight;
        Quaternion currentRotation = Quaternion.Euler(0f, currentRotationAngle, 0f);

        // The camera starts on the car's position. SetCameraNormalPosition then moves it back or
        // forward along the heading.
        transform.position = playerCar.position;
        transform.rotation = currentRotation * Quaternion.Euler(RotationOffset) * Quaternion.Euler(CurrentMovementRotation);

        transform.position = new Vector3(transform.position.x, cameraHeight, transform.position.z);

        SetCameraNormalPosition(currentRotation);
    }

    protected virtual void DoLockLogic()
    {
        if (!playerCar || !target || !playerRigid)
        {
            return;
        }

        Vector3 dir = target.position - transform.position;
        Quaternion targetRotation = Quaternion.LookRotation(dir);

        // The target bearing is shifted by how far yaw has moved since lastYaw.
        float wantedRotationAngle = targetRotation.eulerAngles.y - (lastYaw - yaw);
        float wantedHeight = playerCar.position.y + height;
        float currentRotationAngle = transform.eulerAngles.y;
        float cameraHeight = transform.position.y;
        if (useSmoothRotation)
            rotationDamping = Mathf.Lerp(0f, 3f, playerRigid.velocity.magnitude * 3f / 40f);
        // The turn rate is divided by ZoomDistance / 1.5. A ZoomDistance of 3, for example, halves
        // it.
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime / (ZoomDistance / 1.5f));

        cameraHeight = wantedHeight;
        Quaternion currentRotation = Quaternion.Euler(0f, currentRotationAngle, 0f);

        transform.position = playerCar.position;
        transform.rotation = currentRotation * Quaternion.Euler(RotationOffset) * Quaternion.Euler(CurrentMovementRotation);

        transform.position = new Vector3(transform.position.x, cameraHeight, transform.position.z);

        SetCameraNormalPosition(currentRotation);
    }

    public void SetHeight(float height)
    {
        currentHeight = height;
    }

    public void SetDefaultHeight(float height)
    {
        defaultHeight = height;
    }

    #region Staggered Logic

    private void SetCameraNormalPosition(Quaternion _currentRotation)
    {
        targetting.ZoomDistance = ZoomDistance;

        float lerpSpeed = 5;
        Vector3 lerpTargetPosition;
        float dist;

        //default camera
        if (ZoomDistance == 0)
        {
            // A ZoomDistance of 0 selects the default mode. The pitch offset and crosshair height
            // ease back to the values recorded in Start.
            currentRotXOffset = Mathf.Lerp(currentRotXOffset, defaultRotXOffset, lerpSpeed * Time.deltaTime);
            RotationOffset = new Vector3(currentRotXOffset, RotationOffset.y, RotationOffset.z);

            currentHeight = Mathf.Lerp(currentHeight, defaultHeight, lerpSpeed * Time.deltaTime);
            // The crosshair's z position is forced to 0.
            targetting.Center.position = new Vector3(targetting.Center.position.x, currentHeight, 0);
            targetting.AimCrosshair.position = new Vector3(targetting.Center.position.x, currentHeight, 0);
            EventManager.AimPositionChanged(targetting.AimCrosshair.position);

            // The ray points straight back from the camera and is distance long, so it finds
            // obstacles behind the vessel.
            lerpTargetPosition = Vector3.Normalize(transform.position - (transform.position + _currentRotation * Vector3.forward * distance)); //the ships back
            dist = distance - ZoomDistance;
        }
        else //zoomed in camera
        {
            lerpSpeed = ZoomDamp;

            currentRotXOffset = Mathf.Lerp(currentRotXOffset, desiredRotXOffset, lerpSpeed * Time.deltaTime);
            RotationOffset = new Vector3(currentRotXOffset, RotationOffset.y, RotationOffset.z);

            currentHeight = Mathf.Lerp(currentHeight, desiredHeight, lerpSpeed * Time.deltaTime);
            targetting.Center.position = new Vector3(targetting.Center.position.x, currentHeight, 0);
            targetting.AimCrosshair.position = new Vector3(targetting.Center.position.x, currentHeight - 1, 0);
            EventManager.AimPositionChanged(targetting.AimCrosshair.position);

            // In zoomed mode the ray points forward and is ZoomDistance − 4.5 long.
            lerpTargetPosition = Vector3.Normalize(_currentRotation * Vector3.forward * ZoomDistance); //forwards
            dist = ZoomDistance - 4.5f;
        }


        RaycastHit _hit;
        if (Physics.Raycast(transform.position, lerpTargetPosition, out _hit, dist, LayerMask))
        {
            // On a hit the distance snaps at once. In the default mode the camera stops 1 unit
            // short of the obstacle behind it. In zoomed mode the value is negative, which moves
            // the camera forward to 1 unit short of the hit.
            currentHitDistance = ZoomDistance <= 0 ? _hit.distance - 1 : -_hit.distance + 1;
        }
        else
        {
            // Without a hit the distance eases back to distance − ZoomDistance, which is 6 with
            // the defaults when not zoomed.
            currentHitDistance = Mathf.Lerp(currentHitDistance, distance - ZoomDistance, lerpSpeed * Time.deltaTime);
        }


        // A positive value moves the camera backward and a negative value moves it forward.
        transform.position -= _currentRotation * Vector3.forward * currentHitDistance;
    }

    #endregion
}
