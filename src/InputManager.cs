/*
 * Turns touch buttons, keyboard axes and device tilt into input events on EventManager every
 * frame. Throttle and brake each combine a held touch button with the positive or negative half of
 * the Vertical axis. Steering combines the left and right buttons with the Horizontal axis, and
 * every result is clamped. Settings events choose which throttle control object is shown and
 * whether tilt or the touch screen drives rotation. Disabling the component sends zero throttle,
 * brake and steering, so no input stays held.
 */
using UnityEngine;
using System;

public class InputManager : MonoBehaviour
{
    public GameObject TouchControlsScreen;
    public GameObject[] SteeringControls;
    public GameObject[] ThrottleControls;

    float rightInput = 0;
    float leftInput = 0;

    float steerInput = 0;

    protected bool _PressedThrottle;
    protected bool _PressedBrake;

    protected bool _PressedRight;
    protected bool _PressedLeft;

    public float TiltSpeedX = 1;
    public float TiltSpeedY = 1;

    ThrottleType throttleType;
    ControlType rotateControlInput = ControlType.Touch;

    protected void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so throttle layout changes still arrive
        // while the component is disabled.
        EventManager.OnMovementSetupChanged += OnMovementSetupChanged;
        EventManager.GetMovementControl(OnMovementSetupChanged);
    }

    protected void OnMovementSetupChanged(int index)
    {
        if (ThrottleControls == null)
            return;

        // Out-of-range indexes pick the nearest control: 5 with two controls becomes 1, which also
        // sets throttleType to Neutral.
        index = Mathf.Clamp(index, 0, ThrottleControls.Length - 1);

        for (int i = 0; i < ThrottleControls.Length; i++)
        {
            ThrottleControls[i].SetActive(false);
            ThrottleControls[i].SetActive(index == i);
        } 

        // Index 0 is Touch (alias Joystick) and 1 is Neutral. Only Touch makes Update send the
        // combined UpdateInput vector.
        this.throttleType = (ThrottleType)index;
    }

    protected void OnDestroy()
    {
        EventManager.OnMovementSetupChanged -= OnMovementSetupChanged;
    }

    void OnEnable()
    {
        EventManager.GetMovementControl(OnMovementSetupChanged);
        EventManager.OnRotateControlSetupChanged += SetControlType;
    }

    void OnDisable()
    {
        EventManager.OnRotateControlSetupChanged -= SetControlType;

        EventManager.UpdateThrottleInput(0);
        EventManager.UpdateBrakeInput(0);
        EventManager.UpdateSteeringInput(0);
    }

    void Start()
    {
        EventManager.GetCameraControl(SetControlType);
    }

    void Update()
    {
        //Gyroscopic Tilt Controls
        if (this.rotateControlInput == ControlType.Gyroscope)
        {
            // Don't include the Z - it points the wrong way
            Vector3 accelerationCorrection = Vector3.zero;
            accelerationCorrection.x = Input.acceleration.x;
            accelerationCorrection.y = Input.acceleration.y;

            // Only vectors longer than 1 are shrunk. For example, (0.9, 0.9) has squared length
            // 1.62 and becomes about (0.71, 0.71); smaller tilts pass through unchanged.
            if (accelerationCorrection.sqrMagnitude > 1)
                accelerationCorrection.Normalize();

            EventManager.UpdateXAcceleration(accelerationCorrection.x * TiltSpeedX);
            EventManager.UpdateYAcceleration(accelerationCorrection.y * TiltSpeedY);
        }


        //Keyboard / Touch Controls
        float steer = 0;

        float throttleY = _PressedThrottle ? 1 : 0;
        // Only forward axis values count towards throttle. Button plus axis can reach 2 before the
        // clamp brings it back to 1.
        throttleY += Mathf.Clamp01(Input.GetAxis("Vertical"));
        throttleY = Mathf.Clamp01(throttleY);

        float brakeInput = _PressedBrake ? 1 : 0;
        // Backward axis values are flipped to positive brake, so an axis value of -0.4 adds 0.4
        // brake.
        brakeInput += Mathf.Clamp(Input.GetAxis("Vertical"), -1, 0) * -1f;
        brakeInput = Mathf.Clamp01(brakeInput);

        // Holding both buttons cancels out to 0.
        if (_PressedRight || _PressedLeft)
            steer+= (_PressedRight?1:0) + (_PressedLeft?-1:0);

        steer += Input.GetAxis("Horizontal");
        steer = Mathf.Clamp(steer, -1, 1);

        EventManager.UpdateThrottleInput(throttleY);
        EventManager.UpdateBrakeInput(brakeInput);
        EventManager.UpdateSteeringInput(steer);

        if (this.throttleType == ThrottleType.Touch)
        {
            // The vertical component is throttle minus brake, so throttle 1 with brake 0.4 gives
            // 0.6.
            EventManager.UpdateInput(new Vector2(steer, Mathf.Clamp((throttleY + -brakeInput), -1, 1)));
        }
    }

    private void SetControlType(int control)
    {
        this.rotateControlInput = (ControlType)control;

        // Any other integer still changes the stored type but leaves the touch screen as it is.
        switch (this.rotateControlInput)
        {
            case ControlType.Gyroscope:
                this.TouchControlsScreen.SetActive(false);
                break;
            case ControlType.Touch:
                this.TouchControlsScreen.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Forwards analog steering straight from a UI control. Update also sends its own steering
    /// value every frame while enabled.
    /// </summary>
    public void OnSteeringInputChanged(float input)
    {
        EventManager.UpdateSteeringInput(input);
    }

    public void PressFire()
    {
        EventManager.FireInput();
    }


    public void ToggleThrottle(bool state)
    {
        this._PressedThrottle = state;
    }
    public void ToggleBrake(bool state)
    {
        this._PressedBrake = state;
    }
    public void ToggleRight(bool state)
    {
        this._PressedRight = state;
    }
    public void ToggleLeft(bool state)
    {
        this._PressedLeft = state;
    }
}


public enum ControlType
{
    Gyroscope,
    Touch,
    /// <summary>
    /// Same value as Gyroscope, so a setting cast to this enum never yields Tilt as a separate
    /// case.
    /// </summary>
    Tilt = Gyroscope
}

public enum CameraType
{
    Close,
    Far
}

public enum ThrottleType
{
    Touch,
    Neutral,
    /// <summary>
    /// Same value as Touch, so the Update check against Touch covers joystick mode too.
    /// </summary>
    Joystick = Touch
}
