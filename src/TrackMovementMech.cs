/*
 * Scrolls track textures, without turning any wheels, from either player input or the AI
 * navigation agent. Input values arrive through EventManager events while enabled. Start reads the
 * track renderers, an optional extra pair and the scroll speed from ShipInfo on this object, and
 * finds the parent's NavMeshAgent and CharacterShip. Each frame, Update advances both side offsets
 * together: from throttle, brake or steer input for the player, and from the agent's forward
 * velocity otherwise. It then writes them to the main and bump texture offsets of every track
 * along the chosen axis.
 */
using UnityEngine;
using EVP;

public class TrackMovementMech : MonoBehaviour
{

    Renderer LeftTrack;
    Renderer RightTrack;
    Renderer LeftTrackAdditional;
    Renderer RightTrackAdditional;

    [SerializeField]
    ScrollDirection scrollDirection;

    public float ScrollSpeed = 1f;
    public float RotationSpeed = 700f;
    public float CompensationSpeed = .5f;
    float OnSpotTurnSpeed = .15f;
    float leftOffset;
    float rightOffset;
    VehicleController controller;
    bool initialized;

    /// <summary>
    /// These hold the latest values pushed through EventManager and are read only when the owning
    /// ship is player-controlled.
    /// </summary>
    float throttleInput, brakeInput, steerInput;
    bool aditionalTracks;
    UnityEngine.AI.NavMeshAgent _navMeshAgentController;
    CharacterShip _characterShipController;

    void OnEnable()
    {
        EventManager.OnThrottleInputChanged += EventManager_OnThrottleInputChanged;
        EventManager.OnBrakeInputChanged += EventManager_OnBrakeInputChanged;
        EventManager.OnSteeringInputChanged += EventManager_OnSteeringInputChanged;
    }

    void OnDisable()
    {
        EventManager.OnThrottleInputChanged -= EventManager_OnThrottleInputChanged;
        EventManager.OnBrakeInputChanged -= EventManager_OnBrakeInputChanged;
        EventManager.OnSteeringInputChanged -= EventManager_OnSteeringInputChanged;
    }

    void EventManager_OnSteeringInputChanged(float _steerInput)
    {
        steerInput = _steerInput;
    }

    void EventManager_OnBrakeInputChanged(float _brakeInput)
    {
        brakeInput = _brakeInput;
    }

    void EventManager_OnThrottleInputChanged(float _throttleInput)
    {
        throttleInput = _throttleInput;
    }

    public void Start()
    {

        ShipInfo ship = GetComponent<ShipInfo>();
        if (ship == null)
        {
            initialized = false;
            return;
        }

        if (ship.Tracks.Length >= 2)
        {
            LeftTrack = ship.Tracks[0];
            RightTrack = ship.Tracks[1];
            // The assignment inside the condition records whether at least two extra track
            // renderers exist; they are written only in that case.
            if (aditionalTracks = (ship.AdditionalTracks.Length >= 2))
            {
                LeftTrackAdditional = ship.AdditionalTracks[0];
                RightTrackAdditional = ship.AdditionalTracks[1];
            }
            ScrollSpeed = ship.TrackScrollSpeed;
            RotationSpeed = ship.TrackRotationSpeed;
            initialized = true;

            // Looked up only after tracks are found, since Update needs them only once initialized
            // is true.
            _navMeshAgentController = GetComponentInParent<UnityEngine.AI.NavMeshAgent>();
            _characterShipController = GetComponentInParent<CharacterShip>();
        }
    }

    void Update()
    {
        if (!initialized) return;

        // Throttle is checked first, then brake, then steer, so only one applies per frame;
        // steering alone scrolls like throttle, and both sides always move equally.
        if (_characterShipController.IsPlayerController)
        {
            if (throttleInput > 0)
            {
                // Player scrolling runs at full ScrollSpeed whatever the input's size.
                float speed = ScrollSpeed * Time.deltaTime ;
                leftOffset -= speed;
                rightOffset -= speed;
            }
            else if(brakeInput > 0)
            {
                float speed = ScrollSpeed * Time.deltaTime;
                leftOffset += speed;
                rightOffset += speed;
            }else if(steerInput != 0)
            {
                float speed = ScrollSpeed * Time.deltaTime;
                leftOffset -= speed;
                rightOffset -= speed;
            }

        }
        else
        {
            // Projects the agent's velocity onto its facing: velocity (0,0,5) facing +z gives 5.
            // Below 0.3 in size the tracks stop. Forward gives -1, decreasing offsets as throttle
            // does, and reverse gives +1.
            float forwardSpeed = Vector3.Dot(_navMeshAgentController.velocity, _navMeshAgentController.transform.rotation * Vector3.forward);
            int directionMod;
            if (Mathf.Abs(forwardSpeed) < 0.3)
                directionMod = 0;
            else
                directionMod = forwardSpeed >= 0 ? -1 : 1;
           
            float speed = directionMod * ScrollSpeed * Time.deltaTime;
            leftOffset += speed;
            rightOffset += speed;
        }

        // Only the chosen axis receives the offset, and the other stays 0. The same offset on
        // _MainTex and _BumpMap keeps the normal map aligned with the colour texture.
        LeftTrack.material.SetTextureOffset("_MainTex", new Vector2((scrollDirection == ScrollDirection.X) ? leftOffset : 0, (scrollDirection == ScrollDirection.Y) ? leftOffset : 0));
        RightTrack.material.SetTextureOffset("_MainTex", new Vector2((scrollDirection == ScrollDirection.X) ? rightOffset: 0, (scrollDirection == ScrollDirection.Y) ? rightOffset : 0));
        LeftTrack.material.SetTextureOffset("_BumpMap", new Vector2((scrollDirection == ScrollDirection.X) ? leftOffset : 0, (scrollDirection == ScrollDirection.Y) ? leftOffset : 0));
        RightTrack.material.SetTextureOffset("_BumpMap", new Vector2((scrollDirection == ScrollDirection.X) ? rightOffset : 0, (scrollDirection == ScrollDirection.Y) ? rightOffset : 0));
        
        // The extra pair mirrors the main tracks' offsets exactly.
        if (aditionalTracks)
        {
            LeftTrackAdditional.material.SetTextureOffset("_MainTex", new Vector2((scrollDirection == ScrollDirection.X) ? leftOffset : 0, (scrollDirection == ScrollDirection.Y) ? leftOffset : 0));
            RightTrackAdditional.material.SetTextureOffset("_MainTex", new Vector2((scrollDirection == ScrollDirection.X) ? rightOffset : 0, (scrollDirection == ScrollDirection.Y) ? rightOffset : 0));
            LeftTrackAdditional.material.SetTextureOffset("_BumpMap", new Vector2((scrollDirection == ScrollDirection.X) ? leftOffset : 0, (scrollDirection == ScrollDirection.Y) ? leftOffset : 0));
            RightTrackAdditional.material.SetTextureOffset("_BumpMap", new Vector2((scrollDirection == ScrollDirection.X) ? rightOffset : 0, (scrollDirection == ScrollDirection.Y) ? rightOffset : 0));
        }
    }

    enum ScrollDirection { X, Y }		

    /// <summary>
    /// Turns each transform about its local x axis by speed × direction × RotationSpeed degrees; a
    /// null list is ignored.
    /// </summary>
    void RotateWheels(Transform[] list, float direction, float speed)
    {
        if (list == null) return;

        for (int i = 0; i < list.Length; i++)
        {
            list[i].Rotate(new Vector3(speed * direction * RotationSpeed, 0, 0), Space.Self);
        }
    }
}
