/*
 * Steps a steering tutorial through its UIPageSequence pages. Start hides most HUD controls so
 * that only steering is available. Update adds up the distance the player moves, and once it
 * passes 30 units Rotation starts listening for acceleration input and jumps to the page for the
 * player's control type. After three seconds of nonzero input, ShowRadar reveals Target and the
 * radar and moves on, and the first mission or special mission completion after that advances one
 * more page. OnDisable removes every event handler the tutorial may have added.
 */
using UnityEngine;
using System;
using WelbeVel;

public class SteeringTutorial : UIPageSequence {
    private Player player;
    private CharacterController characterController;
    private TouchPanel touchPanel;
    private float DistanceChecker;
    private float tempDist;
    public GameObject Target;
    bool IsMovingScreen;
    float ScreenTimer;
    bool rotationDone;

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        characterController = player.GetComponent<CharacterController>();
        rotationDone = false;
        if (GUIInputController.Instance != null)
        {
            GUIInputController.Instance.TurnOffByName("Radar");
            GUIInputController.Instance.TurnOffByName("MissionObjectives");
            GUIInputController.Instance.TurnOffByName("Status");
            GUIInputController.Instance.TurnOffByName("Targetting");
            GUIInputController.Instance.TurnOffByName("NewControls/Fire");
            GUIInputController.Instance.TurnOffByName("NewControls/Power-Ups");
            GUIInputController.Instance.TurnOffByName("NewControls/Pauze");
            GUIInputController.Instance.TurnOffByName("NewControls/FireBTN");
            GUIInputController.Instance.TurnOffByName("NewControls/Boost");
            GUIInputController.Instance.TurnOffByName("NewControls/Zoom");

            Transform touchScreen = GUIInputController.Instance.transform.Find("NewControls/TouchScreen");
            if (touchScreen != null)
                touchPanel = touchScreen.GetComponent<TouchPanel>();
        }
        Target.SetActive(false);
    }

    // Update is called once per frame
    void Update () {
		
        if (player != null)
        {
            // Rigidbody z speed and character controller speed both add to the total, while
            // backward z motion subtracts; for example, 10 units per second forward on the
            // rigidbody alone passes 30 after just over three seconds.
            tempDist += player.Rigidbody.velocity.z * Time.deltaTime;
            if (characterController != null)
            {
                tempDist += characterController.velocity.magnitude * Time.deltaTime;
            }

            DistanceChecker = Math.Abs(tempDist);

            // rotationDone keeps Rotation from running a second time.
            if (!rotationDone && DistanceChecker > 30)
                Rotation();
        }

        if (IsMovingScreen)
        {
            ScreenTimer += Time.deltaTime;
            // ScreenTimer is never reset, so it adds up every frame in which the last reported
            // input was nonzero rather than three unbroken seconds.
            if (ScreenTimer > 3)
            {
                ShowRadar();
                IsMovingScreen = false;
            }
        }
    }

    void Rotation()
    {
        rotationDone = true;
        EventManager.OnYAccelerationChanged += OnTilt;
        EventManager.OnXAccelerationChanged += OnTilt;

        switch (Singleton<Account>.Instance.RotateControls)
        {
            case ControlType.Touch:
                // Control types other than Touch and Tilt stay on the current page but still wait
                // for input.
                SkipTo(1);
                break;
            case ControlType.Tilt:
                SkipTo(2);
                break;
        }
    }

    void OnTilt(float tilt)
    {
        // Any nonzero axis value counts as moving; a zero value pauses the timer without resetting
        // it.
        IsMovingScreen = Mathf.Abs(tilt) > 0;
    }

    void ShowRadar()
    {
        Target.SetActive(true);
        EventManager.OnYAccelerationChanged -= OnTilt;
        EventManager.OnXAccelerationChanged -= OnTilt;

        switch (Singleton<Account>.Instance.RotateControls)
        {
            case ControlType.Touch:
                SkipTo(3);
                rotationDone = true;
                break;
            case ControlType.Tilt:
                Next();
                rotationDone = true;
                break;
        }

        if (GUIInputController.Instance != null)
            GUIInputController.Instance.TurnOnByName("Radar");

        // Completion handlers are added only at this point, so a mission finished before the radar
        // step does not advance the tutorial.
        MissionEvents.OnMissionComplete += OnComplete;
        MissionEvents.OnSpecialMissionComplete += OnComplete;
    }

    void OnComplete()
    {
        Next();

        // Removing both handlers means only the first completion of either kind advances the
        // sequence.
        MissionEvents.OnMissionComplete -= OnComplete;
        MissionEvents.OnSpecialMissionComplete -= OnComplete;
    }

    void OnDisable()
    {
        MissionEvents.OnMissionComplete -= OnComplete;
        MissionEvents.OnSpecialMissionComplete -= OnComplete;

        EventManager.OnYAccelerationChanged -= OnTilt;
        EventManager.OnXAccelerationChanged -= OnTilt;
    }
}
