/*
 * Drives a first-person player rig from game events. It turns the player body to follow the game
 * camera's yaw and forwards movement input from EventManager to the player event handler. It also
 * runs timed boosts as DOTween tweens that ramp the controller's motor acceleration along a curve.
 * Components are found lazily through caching getters. When the spawned ship reports a special
 * rotation point, the camera-following work moves from Update to LateUpdate and also turns a
 * separate full-body transform and a spine-like rotation point.
 */
using UnityEngine;

using DG.Tweening;

public class MechPlayerInput : MonoBehaviour{
    #region Property Declarations
	protected Vector2 m_MouseLookSmoothMove = Vector2.zero;
    protected Vector2 m_MouseLookRawMove = Vector2.zero;
    protected Vector2 m_MoveVector = Vector2.zero;
    #endregion
	public AnimationCurve BoostCurve;
	public float BoostAcceleration =2f;
	/// <summary>
	/// Read from the controller in Start. It is the start of the boost lerp and the value restored
	/// when a boost completes.
	/// </summary>
	protected float _defaultMotorAcceleration;

	public Vector3 RotationOffset;
	/// <summary>
	/// Set by OnShipSpawned and SpecialMechRotation. While true, Update skips InputCamera and
	/// LateUpdate runs it instead.
	/// </summary>
	private bool SpecialRotation = false;
	/// <summary>
	/// Makes sure RotationPoint's local angles are zeroed only once, on the first special-rotation
	/// LateUpdate.
	/// </summary>
	private bool DlcMechSpineChanged = false;
	private Transform RotationPoint;
	private Transform FullBodyRotation;

	private Quaternion currentRotation;
	private Quaternion lastRotation;
	private Quaternion newRotation;

	/// <summary>
	/// Becomes true on the first frame with movement input under special rotation. From then on the
	/// idle body yaw comes from lastRotation instead of the live camera yaw.
	/// </summary>
	private bool SpecialRotationUsed;

    #region Member Variables
    protected vp_FPPlayerEventHandler m_FPPlayer = null;
	protected Health _health;
	protected GameCamera _gameCamera;
	protected Tween _boostTween;
	protected vp_FPController _controller;
	protected PlayerShip _playerShip;
    #endregion
	
	
	#region Getters/Setters


    public vp_FPPlayerEventHandler FPPlayer
    {
        get
        {
            // Searches the whole hierarchy under the root and caches the first handler found. A
            // null result is searched again on the next access.
            if (m_FPPlayer == null)
                m_FPPlayer = transform.root.GetComponentInChildren<vp_FPPlayerEventHandler>();
            return m_FPPlayer;
        }
    }

	public Health Health{
		get{
			if(_health == null){
				_health = transform.GetComponent<Health>();
			}
			return _health;
		}
	}

	public GameCamera GameCamera{
		get{
			// Returns null when there is no main camera, and the lookup is retried on later
			// accesses. InputCamera checks for this null before using the camera.
			if(_gameCamera == null){
				Camera cam = Camera.main;
				if(cam != null)
					_gameCamera = cam.GetComponentInParent<GameCamera>();
				else
					return null;
			}
			return _gameCamera;
		}
	}
	
	public vp_FPController FPController{
		get{
			if(_controller == null)
				_controller = transform.GetComponent<vp_FPController>();
			
			return _controller;
		}
	}

	
	#endregion
	
	protected void Start(){
		// Captures acceleration before any boost. FPController must already exist on this
		// GameObject, or this throws.
		_defaultMotorAcceleration = FPController.MotorAcceleration;
	}
	
	protected void OnEnable(){
		if (FPPlayer != null)
			FPPlayer.Register(this);
		
		EventManager.OnInputChanged += EventManager_OnInputChanged;
        EventManager.OnBoost +=EventManager_OnBoost;
		
		// PlayerShip must be on the same GameObject. If ship info already exists, OnShipSpawned
		// runs at once, so a ship spawned before this component was enabled is still handled.
		_playerShip = GetComponent<PlayerShip>();
		_playerShip.OnShipSpawned += OnShipSpawned;
		if(_playerShip.ShipInfo != null)
            OnShipSpawned();
    }

	protected void OnShipSpawned(){
		// Reset first, so a ship without a special rotation point goes back to Update-driven
		// turning.
		SpecialRotation = false;
		if (_playerShip.ShipInfo.HasSpecialRotationPoint){
            SpecialMechRotation(_playerShip.ShipInfo.ObjectRotationPoint, _playerShip.ShipInfo.transform);
        }
	}

	protected void OnDisable(){
		if (FPPlayer != null)
			FPPlayer.Unregister(this);


		_playerShip.OnShipSpawned -= OnShipSpawned;
		
		EventManager.OnInputChanged -= EventManager_OnInputChanged;
        EventManager.OnBoost -= EventManager_OnBoost;

        // Removed through a fresh lookup as well; removing a handler that is not attached does
        // nothing.
        PlayerShip shipComponent = GetComponent<PlayerShip>();
        shipComponent.OnShipSpawned -= OnShipSpawned;
    }
			

	protected void Update(){
		if (Health.IsAlive()) {
			if (!SpecialRotation){
				InputCamera ();
			}
		
		} else {
			// While dead, movement input is zeroed every frame.
			FPPlayer.InputMoveVector.Set (Vector2.zero);
		}
	}
		

	protected void LateUpdate(){
		// Running here, after Update and animation, means the rotations written to RotationPoint
		// and the body are the ones left for rendering.
		if (SpecialRotation && Health.IsAlive()) {

			InputCamera();


			if (!DlcMechSpineChanged && RotationPoint != null){
				RotationPoint.localEulerAngles = Vector3.zero;
				DlcMechSpineChanged = true;
			}
		}
	}

	private void SpecialMechRotation (Transform rotationPoint, Transform fullBody)
	{
		SpecialRotation = true;
		FullBodyRotation = fullBody;
		RotationPoint = rotationPoint;
		RotationOffset = new Vector3 (0f, -90f, -90f);
		// Seeds lastRotation from the camera. If there is no main camera here, GameCamera is null
		// and this throws.
		lastRotation.eulerAngles = this.GameCamera.transform.eulerAngles;
	}

		


	#region Input Methods
	protected virtual void InputCamera()
	{
		if (this.GameCamera != null && this.Health != null && Health.IsAlive()) {

			if (SpecialRotation){
				// Any nonzero movement input counts as moving. The body then tweens over 0.5 s to
				// the camera yaw, keeping its own pitch and roll.
				if (m_MoveVector.x != 0 || m_MoveVector.y != 0) {
					// Records the camera orientation while moving. The idle branch copies it into
					// lastRotation, so the body rests at the heading it last moved with.
					currentRotation = Quaternion.Euler (this.GameCamera.transform.eulerAngles);
					FullBodyRotation.DORotate (new Vector3 (FullBodyRotation.rotation.eulerAngles.x,
						this.GameCamera.transform.eulerAngles.y, FullBodyRotation.rotation.eulerAngles.z), 0.5f, RotateMode.Fast);

					if (!SpecialRotationUsed) {
						SpecialRotationUsed = true;
					}
				} else {


					if (lastRotation != currentRotation) {
						lastRotation = currentRotation;
					}

					// Before the first movement, the idle body follows the camera yaw directly.
					// After that it is held at the last moving yaw.
					if (!SpecialRotationUsed) {
						FullBodyRotation.rotation = Quaternion.Euler (new Vector3 (0, this.GameCamera.transform.eulerAngles.y, 0));
					} else {
						FullBodyRotation.rotation = Quaternion.Euler (new Vector3 (0, lastRotation.eulerAngles.y, 0));
					}

				}

				// Computed before the next line changes the player yaw. For example, with player
				// yaw 30 and camera yaw 90 the relative yaw is 60, and adding the offset
				// (0,-90,-90) gives Euler(0,-30,-90), applied on top of the player rotation.
				RotationPoint.rotation = FPPlayer.transform.rotation * Quaternion.Euler (new Vector3 (0, this.GameCamera.transform.eulerAngles.y - FPPlayer.transform.eulerAngles.y, 0) + RotationOffset);
				FPPlayer.transform.eulerAngles = new Vector3 (0, this.GameCamera.transform.eulerAngles.y, 0);

			} else{
				FPPlayer.transform.eulerAngles = new Vector3 (0, this.GameCamera.transform.eulerAngles.y, 0);
			}
				
		}
	}

	
	protected virtual void EventManager_OnBoost (float duration){
		// A new boost kills the running one so that only one tween drives acceleration. DOTween's
		// Kill() without arguments does not fire OnComplete.
		if(_boostTween != null)
            _boostTween.Kill();

        // Tweens a progress value from 0 to 1 over duration seconds and calls UpdateBoost on each
        // step.
        _boostTween = DOVirtual.Float(0f,1f,duration,UpdateBoost);
        _boostTween.OnComplete(OnBoostComplete);
	}


	protected void UpdateBoost(float value){
		if (Health.IsAlive())
		{
			// The curve turns progress into a blend factor. With a default of 1, BoostAcceleration
			// 2 and a curve value of 0.5, the acceleration becomes 1.5.
			float curveValue = BoostCurve.Evaluate(value);

			FPController.MotorAcceleration= Mathf.Lerp(_defaultMotorAcceleration, BoostAcceleration, curveValue);
			// Forces full forward input on every step while alive. This overrides player input for
			// the whole boost.
			FPPlayer.InputMoveVector.Set(new Vector2(0,1));
		}
	}
	
	protected void OnBoostComplete(){
		FPPlayer.InputMoveVector.Set(new Vector2(0,0));
		FPController.MotorAcceleration = _defaultMotorAcceleration;
	}
	
	
	/// <summary>
	/// Input that arrives while a boost tween is playing is dropped, so the forced forward movement
	/// is not overwritten.
	/// </summary>
	protected virtual void EventManager_OnInputChanged(Vector2 input)
	{
		if(Health.IsAlive())
        {
		    if ((_boostTween != null && !_boostTween.IsPlaying()) || _boostTween == null)
                FPPlayer.InputMoveVector.Set(input);
        }
	}
	
	protected virtual Vector2 OnValue_InputMoveVector{
		get
		{
			return m_MoveVector;
		}
		set
		{
			// Vectors longer than 1 are normalized. For example, (1,1) has sqrMagnitude 2 and
			// becomes about (0.707,0.707), while (0.5,0) is kept.
			m_MoveVector = (value.sqrMagnitude <= 1) ? value : value.normalized;
		}
	}
	#endregion
}
