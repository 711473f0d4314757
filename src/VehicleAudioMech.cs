/*
 * Plays engine start, loop and stop sounds from driver input. Any nonzero steer, throttle or brake
 * value, delivered by EventManager events that are subscribed in OnEnable and removed in
 * OnDisable, pushes a smoothed rpm toward rpmMax; otherwise rpm sinks toward zero. Crossing 0.5
 * moves the shared state between Off and On through PlayClip. Starting plays the start clip and
 * launches WaitForClip, which switches to the continuous loop once that clip's length has passed,
 * if the engine is still On. Stopping plays the end clip.
 */
using UnityEngine;
using System.Collections;

public class VehicleAudioMech : MonoBehaviour
    {
        public AudioSource engineStartAudio;            // Assign audio here
        public AudioSource engineContinuousAudio;       // Assign audio here
        public AudioSource engineEndAudio;              // Assign audio here
        private float throttleInput;                    // Controlled locally
        private float brakeInput;                       // Controlled locally
        private float steerInput;                       // Controlled locally
        private float rpm;                              // Used for deciding when the engine starts and stops
        private float rpmRate = 2.5f;                   // Deltatime multiplier for the rpm lerp
        private float rpmMax = 5f;                      // Vehicle rpm max
        private EngineState state;

        private enum EngineState
        {
            Off,
            On
        }

        private void OnEnable()
        {
            EventManager.OnThrottleInputChanged += EventManager_OnThrottleInputChanged;
            EventManager.OnBrakeInputChanged += EventManager_OnBrakeInputChanged;
            EventManager.OnSteeringInputChanged += EventManager_OnSteeringInputChanged;
        }

        private void OnDisable ()
        {
            EventManager.OnThrottleInputChanged -= EventManager_OnThrottleInputChanged;
            EventManager.OnBrakeInputChanged -= EventManager_OnBrakeInputChanged;
            EventManager.OnSteeringInputChanged -= EventManager_OnSteeringInputChanged;
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;

            if (steerInput != 0f || throttleInput != 0f || brakeInput != 0)
            {
                // Lerp with t = deltaTime * rpmRate gives an easing approach, not a fixed rate: at
                // 60 fps t is about 0.042, so from 0 rpm goes 0.21, 0.41, 0.60 and crosses 0.5 on
                // the third frame. Lerp clamps t to 1, so a frame of 0.4 s or longer jumps
                // straight to the target.
                rpm = Mathf.Lerp (rpm, rpmMax, deltaTime * rpmRate);
            }
            else
            {
                rpm = Mathf.Lerp (rpm, 0, deltaTime * rpmRate);
            }

            switch (state)
            {
                case EngineState.Off:
                    // Both sources are required because the Off branch of PlayClip uses the start
                    // clip's length and stops the continuous source.
                    if (engineContinuousAudio != null && engineStartAudio != null)
                    {
                        // The same 0.5 threshold is used in both directions, so rpm hovering near
                        // it can start and stop the engine on nearby frames.
                        if (rpm > 0.5f)
                            PlayClip ();
                    }
                    break;

                case EngineState.On:
                    if (engineEndAudio != null)
                    {
                        if (rpm < 0.5f)
                            PlayClip ();
                    }

                    // Keeps the loop silent while the start clip is still sounding; WaitForClip
                    // starts it again once the start clip ends.
                    if (engineStartAudio.isPlaying && engineContinuousAudio.isPlaying)
                        engineContinuousAudio.Stop ();
                    break;
            }
        }

        private void PlayClip ()
        {
            AudioSource playClip = null;

            switch (state)
            {
                case EngineState.Off:
                    // Cancels a pending WaitForClip from an earlier start, so the loop timing
                    // follows only the latest start.
                    StopCoroutine ("WaitForClip");
                    if (!engineStartAudio.isPlaying)
                        playClip = engineStartAudio;

                    // The wait is the full clip length even when the start clip was already
                    // playing and is not restarted.
                    StartCoroutine ("WaitForClip", engineStartAudio.clip.length);
                    if (engineEndAudio != null)
                        engineEndAudio.Stop ();
                    engineContinuousAudio.Stop ();

                    state = EngineState.On;
                    break;

                case EngineState.On:
                    // Dropping the pending wait means the loop cannot begin after shutdown;
                    // WaitForClip also checks state.
                    StopCoroutine ("WaitForClip");
                    if (!engineEndAudio.isPlaying)
                        playClip = engineEndAudio;

                    engineStartAudio.Stop ();
                    engineContinuousAudio.Stop ();

                    state = EngineState.Off;
                    break;
            }

            if (playClip != null)
                playClip.Play ();
        }

        private IEnumerator WaitForClip (float seconds)
        {
            yield return new WaitForSeconds (seconds);
            // The state check covers an engine that stopped and is not yet restarted when the wait
            // ends.
            if (!engineContinuousAudio.isPlaying && state == EngineState.On)
            {
                engineStartAudio.Stop ();
                engineContinuousAudio.Play ();
            }
        }

        private void EventManager_OnSteeringInputChanged (float _steerInput)
        {
            steerInput = _steerInput;
        }

        private void EventManager_OnBrakeInputChanged (float _brakeInput)
        {
            brakeInput = _brakeInput;
        }

        private void EventManager_OnThrottleInputChanged (float _throttleInput)
        {
            throttleInput = _throttleInput;
        }
    }
