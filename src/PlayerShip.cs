/*
 * Player-controlled ship that feeds EventManager steering, throttle and brake input into the base
 * CharacterShip input fields. Its transform is registered with EventManager as the player when
 * InitializeShip runs. IsPlayerController always reports true.
 */
using UnityEngine;

public class PlayerShip : CharacterShip
{
	[Header("Bank")]
    public GameObject Ship;
	public AnimationCurve BankCurve;
	public float MaxSideBank = 10;
	public float MaxForwardBank = 3;
	public float ForwardBankSpeed = 1;
	public float SideBankSpeed = 10;
	float currentSideBank;
	float currentForwardBank;
	float forwardBankDir = 1;
	float currentBuoyancy ;

	public override bool IsPlayerController
	{
		get
		{
			return true; 
		}
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		EventManager.OnBrakeInputChanged += EventManager_OnBrakeInputChanged;
		EventManager.OnSteeringInputChanged += EventManager_OnSteeringInputChanged;
		EventManager.OnThrottleInputChanged += EventManager_OnThrottleInputChanged;
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();
		EventManager.OnBrakeInputChanged -= EventManager_OnBrakeInputChanged;
		EventManager.OnSteeringInputChanged -= EventManager_OnSteeringInputChanged;
		EventManager.OnThrottleInputChanged -= EventManager_OnThrottleInputChanged;
	}
	
	protected override void Start ()
	{
		base.Start ();
	}
	
	protected override void InitializeShip (ShipObject obj)
	{
		base.InitializeShip (obj);
		EventManager.RegisterPlayer(transform);
	}
	
	void EventManager_OnThrottleInputChanged (float input)
	{
		// Each event adds a delta to the current value rather than setting an absolute one.
		// Example: throttle 0.8 plus 0.5 clamps to 1, and brake works the same way within 0 to 1.
		throttleInput = Mathf.Clamp01(throttleInput + input);
	}
	
	void EventManager_OnBrakeInputChanged (float input)
	{
		brakeInput = Mathf.Clamp01(brakeInput + input);
	}
	
	void EventManager_OnSteeringInputChanged (float input)
	{
		// Steering is kept in -1 to 1. Example: 0.7 plus -0.5 gives 0.2.
		steerInput = Mathf.Clamp(steerInput + input, -1.0f, 1.0f);
	}
}
