/*
 * Drives an RCCCamera from accelerometer or touch input received through EventManager. curX turns
 * yaw and curY moves the pitch held in CurrentMovementRotation.x, both shaped by YawCurve and
 * scaled by the sensitivity speeds. Handlers attach in OnEnable and detach in OnDisable, and Start
 * fetches the current control type before loading sensitivity. Each Update accumulates yaw and
 * pitch, clamps pitch, broadcasts both angles and moves the minimap camera over the followed ship,
 * while a locked target makes DoLogic use the lock logic.
 */
using UnityEngine;

public class GameCamera : RCCCamera
{

    public float curX
    {
        get;
        set;
    }
    public float curY
    {
        get;
        set;
    }

    [Header("Custom Tilt Properties")]
    public AnimationCurve YawCurve;

    private float baseY;
    private float baseHeighOffset;

    [Header("Minimap")]
    public Transform MinimapCamera;

    private float maxPitch;
    private Transform lockTarget;

    private float offsetRange = 2;

    private ControlType rotateControlInput = ControlType.Touch;

    [Header("GameCamera")]
    public float MinHorizontalSpeed = 0.3f;
    public float MaxHorizontalSpeed = 1f;
    public float HorizontalSpeed = 0.3f;

    [Space]
    public float MinVerticalSpeed = 1f;
    public float MaxVerticalSpeed = 3f;
    public float VerticalSpeed = 1f;

    [Space]
    public float CameraSpeedModifier = 1f;

    public float VerticalSpeedTouch = 1.5f;
    public float VerticalSpeedTilt = 2f;

    [Space]
    public float InitialHorizontalTiltSpeed = 3f;
    public float InitialVerticalTiltSpeed = 0.5f;

    public float MaxYawAngle = 20;
    public float MinYawAngle = -20;

    protected override void OnEnable()
    {
        base.OnEnable();
        EventManager.OnYAccelerationSet += EventManager_OnYAccelerationSet;
        EventManager.OnXAccelerationChanged += EventManager_OnXAccelerationChanged;
        EventManager.OnYAccelerationChanged += EventManager_OnYAccelerationChanged;
        EventManager.OnRotateControlSetupChanged += SetControlType;
        EventManager.OnRegisterPlayer += RegisterPlayer;
        EventManager.OnTargetLocked += EventManager_OnTargetLocked;

        baseY = -0.5f;
        baseHeighOffset = heightOffset;

        // With offsetRange 2 this is the starting heightOffset plus 4, so a heightOffset of 1.5
        // gives 5.5.
        maxPitch = baseHeighOffset + (offsetRange * 2f);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EventManager.OnYAccelerationSet -= EventManager_OnYAccelerationSet;
        EventManager.OnXAccelerationChanged -= EventManager_OnXAccelerationChanged;
        EventManager.OnYAccelerationChanged -= EventManager_OnYAccelerationChanged;
        EventManager.OnRotateControlSetupChanged -= SetControlType;
        EventManager.OnRegisterPlayer -= RegisterPlayer;
        EventManager.OnTargetLocked -= EventManager_OnTargetLocked;
    }

    protected override void Start()
    {
        base.Start();

        EventManager.GetCameraControl(SetControlType);

        UpdateCameraSensitivity();
    }

    /// <summary>
    /// Passing -1 (the default) reads the stored account sensitivity. Either way the value
    /// interpolates linearly between the min and max speeds, so 0.5 gives HorizontalSpeed 0.65 and
    /// VerticalSpeed 2 with the default ranges.
    /// </summary>
    public virtual void UpdateCameraSensitivity(float p_value = -1)
    {
        float value = p_value != -1 ? p_value : Account.Instance.RotateSensitivity;
        HorizontalSpeed = MinHorizontalSpeed + (value * (MaxHorizontalSpeed - MinHorizontalSpeed));
        VerticalSpeed = MinVerticalSpeed + (value * (MaxVerticalSpeed - MinVerticalSpeed));
        Debug.Log($"Camera sensitivity percentage: {value * 100}%, HorizontalSpeed: {HorizontalSpeed}, VerticalSpeed: {VerticalSpeed}");
    }

    void EventManager_OnTargetLocked(Transform item)
    {
        if (item != null)
        {
            // Compares root objects, so locking a different child of the same unit keeps the
            // current lock and its saved lastYaw.
            if (lockTarget != item.root)
            {
                lockTarget = item.root;
                lastYaw = yaw;
            }
        }
        else
        {
            lockTarget = null;
            // Releasing the lock seeds yaw from the camera's present local heading instead of the
            // value it had before locking.
            yaw = transform.localEulerAngles.y;
        }
    }

    protected override void Update()
    {
        base.Update();

        // xCurve is read before the tilt increment below. That increment therefore affects only a
        // later frame, and only if no acceleration event has overwritten curX first.
        float xCurve = this.curX;

        switch (rotateControlInput)
        {
            case ControlType.Tilt:
                curX += InitialHorizontalTiltSpeed;
                break;
        }

        // The curve is evaluated on the absolute input and the sign is put back, which gives a
        // symmetric response: curX -0.5 yields -10 times YawCurve(0.5). Mathf.Sign(0) is 1, so
        // zero input samples the curve at 0.
        float xValuesign = Mathf.Sign(xCurve);
        float yawOffsetX = YawCurve.Evaluate( xCurve * xValuesign) ;
        float xMult = 10;

        float yawModifierX= yawOffsetX * xValuesign * xMult;

        yaw += yawModifierX * HorizontalSpeed * CameraSpeedModifier;

        float offsetYawSign = 0;
        float offsetYawValue = 0;

        switch (rotateControlInput)
        {
            case ControlType.Touch:
                float yCurveTouch = curY;
                offsetYawSign = Mathf.Sign(yCurveTouch);
                // Negated, so touch pitch moves opposite to the input sign.
                offsetYawValue = -YawCurve.Evaluate(yCurveTouch * offsetYawSign) * VerticalSpeedTouch ;
                break;

            case ControlType.Tilt:
                float yCurveTilt = curY + InitialVerticalTiltSpeed;
                float toFreeInclination = 0.4f;
                float maxFreeInclination = 0.4f;
                // Maps the tilt linearly around a rest point and saturates. With
                // InitialVerticalTiltSpeed 0.5, curY -0.3 gives 0, -0.14 or above gives 0.4, and
                // -0.46 or below gives -0.4.
                float yCurveClamp = Mathf.Clamp((yCurveTilt / toFreeInclination) - InitialVerticalTiltSpeed, -maxFreeInclination, maxFreeInclination);
                offsetYawSign = Mathf.Sign(yCurveClamp);
                offsetYawValue = YawCurve.Evaluate(yCurveClamp * offsetYawSign) * VerticalSpeedTilt;
                break;
        }

        // Pitch accumulates every frame and is clamped to MinYawAngle..MaxYawAngle, -20 to 20 by
        // default.
        CurrentMovementRotation.x += offsetYawValue * offsetYawSign;
        CurrentMovementRotation.x = Mathf.Clamp(CurrentMovementRotation.x, MinYawAngle, MaxYawAngle);


        EventManager.CameraYawChanged(transform.eulerAngles.y);
        EventManager.CameraPitchChanged(CurrentMovementRotation.x);

        // The minimap camera keeps its own height and copies only the followed point's x and z.
        if (MinimapCamera != null && playerCar != null)
        {
            // set posicion minimapa.
            MinimapCamera.transform.position = new Vector3(playerCar.transform.position.x, MinimapCamera.transform.position.y, playerCar.transform.position.z);
        }


    }

    protected override void DoLogic()
    {
        // Unity's bool conversion on the Transform also treats a destroyed lock target as no
        // target.
        if (lockTarget)
        {
            DoLockLogic();
        }
        else
        {
            base.DoLogic();
        }
    }

    void SetControlType(int control)
    {
        rotateControlInput = (ControlType)control;
    }

    void EventManager_OnYAccelerationSet(float input)
    {
        baseY = Mathf.Round(input * 10f) / 10f;
    }

    void EventManager_OnXAccelerationChanged(float input)
    {
        curX = Mathf.Round(input * 100f) / 100f;
    }

    void EventManager_OnYAccelerationChanged(float input)
    {
        curY = Mathf.Round(input * 100f) / 100f;
    }

    void RegisterPlayer(Transform playerTransform)
    {
        // The camera follows ShipInfo.CameraPoint when there is one, otherwise the registered
        // transform. The Rigidbody is always taken from the registered transform itself.
        ShipInfo shipInfo = playerTransform.GetComponentInChildren<ShipInfo>();

        if (shipInfo != null)
        {
            playerCar = (shipInfo.CameraPoint != null) ? shipInfo.CameraPoint : playerTransform;
        }
        else
        {
            playerCar = playerTransform;
        }

        playerRigid = playerTransform.GetComponent<Rigidbody>();
        yaw = playerCar.transform.eulerAngles.y;
        ForceSnap();
    }
}
