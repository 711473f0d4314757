/*
 * Drives one weapon on the player's vessel. A Controllable instance fires at the selected target
 * or, with no target, along a camera ray through the aim position; a non-controllable one builds a
 * trigger-sphere child and fires whenever its EnemyDetection reports a target. Both paths reach
 * the base OnFireCommand through FireOnTarget or directly. Pickup and aim handlers follow enable
 * and disable, while the target, fire-input and camera-yaw handlers are first added in Start. The
 * static fireCount is shared by every instance and is shown on a UI label found by path.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerFireable : Fireable
{
    Transform curTarget;
	protected Vector2 screenPos = Vector2.zero;
    DifficultyType difficulty;
	
	Vector2 AimPos;

    public UnityEngine.UI.Text fireCountText;
    /// <summary>
    /// Static, so all instances read and write one value; each Start resets it to 5, so the last
    /// instance to start sets the shared count.
    /// </summary>
    public static int fireCount = 0;
    /// <summary>
    /// Set only at the end of Start. Unity calls OnEnable before Start on first activation, so this
    /// flag stops the Controllable handlers being added twice.
    /// </summary>
    bool started;
	protected void OnEnable()
	{
		EventManager.OnPickup += EventManager_OnPickup;
		EventManager.OnAimPositionChanged += EventManager_OnAimChanged;
		// Start adds the Controllable set the first time; OnDisable removes it, so a later enable
		// adds it back.
		if(started && Controllable)
		{
			EventManager.OnTargetChanged += EventManager_OnTargetChanged;
			EventManager.OnFireInput += FireCommand;
			EventManager.OnCameraYawChanged += EventManager_OnCameraYawChanged;
		}
	}
	
	protected override void Start()
	{
		base.Start();
        fireCount = 5;
		EventManager.RequestTargettingPosition(SetTargettingPosition);
		
		if(Controllable)
		{
			EventManager.OnTargetChanged += EventManager_OnTargetChanged;
			EventManager.OnFireInput += FireCommand;
			EventManager.OnCameraYawChanged += EventManager_OnCameraYawChanged;
		}
		else
		{
			// Non-controllable weapons get a child on the EnemyDetection layer with a 250-radius
			// trigger sphere; its EnemyDetection FireOnEnemy event drives AutomaticFireOnTarget.
			GameObject go = new GameObject ();
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localEulerAngles = Vector3.zero;
			go.layer = LayerMask.NameToLayer ("EnemyDetection");
			go.name = "EnemyDetection" + SlotType.ToString ();
			SphereCollider col = go.AddComponent<SphereCollider> ();
			col.radius = 250;
			col.isTrigger = true;

			EnemyDetection detect = go.AddComponent<EnemyDetection> ();
			detect.FireOnEnemy.AddListener (AutomaticFireOnTarget);
		}
        // Read once at start, so a later difficulty change has no effect on an instance that has
        // already started. Only Skilled turns on lead prediction in FireCommand.
        difficulty = (DifficultyType)WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty;
		started = true;
	}
	
	void OnDisable()
	{
		if(Controllable)
		{
			EventManager.OnTargetChanged -= EventManager_OnTargetChanged;
			EventManager.OnFireInput -= FireCommand;
			EventManager.OnCameraYawChanged -= EventManager_OnCameraYawChanged;
		}
		EventManager.OnPickup -= EventManager_OnPickup;
		EventManager.OnAimPositionChanged -= EventManager_OnAimChanged;
	}

    void EventManager_OnAimChanged(Vector2 pos)
    {
        AimPos = pos;
    }

    void EventManager_OnPickup(PickupType pickup, float value)
    {
        if (pickup == PickupType.DamageIncrease)
        {
            IncreaseDamage(damage * value , 10);
        }
    }
	void SetTargettingPosition(Vector2 pos)
	{
		screenPos = pos;
	}
	void EventManager_OnTargetChanged(Transform item)
	{
		curTarget = item;
	}
	void EventManager_OnCameraYawChanged(float angle)
	{
        // Every gun gets the same world yaw. FixedUpdate also calls this for non-controllable
        // weapons, using the yaw toward curTarget.
        for(int i = 0; i < Guns.Count; i++)
        {
            Guns[i].Rotate (angle);
        }
	}

    void FixedUpdate()
    {
        // The label is searched for by path on each physics step until it is found. After that its
        // text tracks fireCount and turns red at zero.
        if (fireCountText == null)
        {
            if (GameObject.Find("FireBTN/Notification/Value"))
            {
                fireCountText = GameObject.Find("FireBTN/Notification/Value").GetComponent<UnityEngine.UI.Text>();
            }
        }
        else
        {
            fireCountText.text = fireCount.ToString();
            fireCountText.color = ((fireCount == 0) ? Color.red : Color.white);
        }

        if (!Controllable)
        {
            if (curTarget != null)
            {
                // Only the y Euler angle of the look rotation is used, so guns turn horizontally
                // toward the target whatever the height difference.
                float yaw = Quaternion.LookRotation(curTarget.position - transform.position).eulerAngles.y;
                EventManager_OnCameraYawChanged(yaw);
            }
        }
	}
	
	void AutomaticFireOnTarget(Transform target)
	{
		curTarget = target;	//Set current target
		if(target != null)
		{
			FireCommand ();
		}
	}

	void FireCommand()
	{
        if (curTarget != null)
        {
            Vector3 targetPosition = curTarget.position;
            // GetProjectedPosition returns Vector3.zero when the target has no EnemyTankAI. The
            // next line then falls back to the target's current position, as it also would for a
            // genuine zero prediction.
            if (difficulty == DifficultyType.Skilled)
            {
                targetPosition = GetProjectedPosition();
            }
            targetPosition = (targetPosition != Vector3.zero) ? targetPosition : curTarget.position;
            //Not using layermask to boost the calc speed
            FireOnTarget(targetPosition + Vector3.up * 1.5f, 0, curTarget);
        }
        else
        {
            // Without a target, a main-camera ray through AimPos is tested against FireLayer. A
            // hit fires at the hit point with the collider's parent as target. A miss fires at a
            // point 1000 units along the ray direction from this transform, with no target.
            Ray targetRay = Camera.main.ScreenPointToRay(AimPos);
            RaycastHit hit;
            if (Physics.Raycast(targetRay, out hit, float.PositiveInfinity, FireLayer))
            {
                FireOnTarget(hit.point, hit.distance, hit.collider.transform.parent);
            }
            else
            {
                OnFireCommand(transform.position + (targetRay.direction * 1000), null, true);
            }
        }
	} 

	void FireOnTarget(Vector3 position, float distance, Transform target)
	{
        OnFireCommand(position, target, true);
	}

    Vector3 GetProjectedPosition()
    {
        EnemyTankAI enemy = curTarget.GetComponent<EnemyTankAI>();
        if (enemy == null)
        {
            return Vector3.zero;
        }

        // Leads along the target's forward axis. Example: at distance 300 the travel time is
        // 300/150 = 2, so the aim point moves 2 × 1.5 = 3 units ahead of the target.
        Vector3 curTargetDIr = curTarget.transform.forward;
        float distance = Vector3.Distance(curTarget.transform.position, transform.position);

        float speed = 150;

        float targetTime = (distance / speed);

        return curTarget.transform.position + targetTime * 1.5f * curTargetDIr;
    }

	public override void Attack(Vector3 targetPosition, Transform target = null, bool noSpread = false, bool isEnemy = false)
	{
		base.Attack(targetPosition, target, noSpread, isEnemy);
	}
	
	protected override void OnGunFired()
	{
		base.OnGunFired ();
        // Only the player-controlled weapon reports shots through EventManager.GunsFired.
        if (Controllable)
        {
            EventManager.GunsFired(kd);
        }
	}
	
	protected override GameObject SpawnProjectile ()
	{
		GameObject go = EventManager.RequestSpawnProjectile(shell);
		SetLayer(go);
		return go;
	}
	
	protected override void SetLayer(GameObject go)
    {
		// Applied to the projectile and all its children, so every collider on it uses the
		// PlayerFire layer.
		WelbeVel.Utility.UtilityFunctions.SetLayerRecursively (go, LayerMask.NameToLayer("PlayerFire"));
	}
}
