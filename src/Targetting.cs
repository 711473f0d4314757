/*
 * Drives aim assist and the target health display. Each physics step casts a ray through the
 * screen-centre marker, out to lockonRange, against TargetLayer. A hit records the hit object's
 * root as the current target, fills in its name and health, colours the crosshair by ally or alive
 * state, and locks onto living non-allies. Changes are announced through EventManager. Each frame,
 * Update keeps the health panel above the target and calls ResetTarget when the target dies,
 * leaves range or the aim drifts too far. Other code gets the crosshair position or current target
 * through request events answered by callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Targetting : MonoBehaviour 
{
    public LayerMask TargetLayer;
    public RectTransform AimCrosshair;
    /// <summary>
    /// Screen point just above the held target, refreshed each frame in Update; its distance from
    /// Center decides when the aim has strayed far enough to drop the target.
    /// </summary>
    Vector3 PreviousAimCrosshairPos;
    public RectTransform Center;
    public RectTransform TargetHealth;
    public Image HealthBar;
    public Text Name;
    public float ZoomDistance;
    Transform curTarget;
    Health curHealth;
    Camera mainCam;
    float distance;
    Image aim;
    float targetSize;
    bool locked;
    Transform lookatTarget;
    float targetHealthOffset = 5;
    float lockonRange = 150f;
    public CameraZoom.ZoomType zoomType;

    /// <summary>
    /// Reduced by difficulty in Start; a larger value keeps a target held through more aim drift.
    /// </summary>
    public float stickyTargetAmount = 500f;

    bool UseLockOn = true;
    bool UseZoomLockOn = true;

    /// <summary>
    /// Turning auto-aim off clears the look-at target and broadcasts a null lock at once; turning
    /// it on only sets the flag, and locking waits for the next hit.
    /// </summary>
    void Toggle(bool _toggle)
    {
        UseLockOn = _toggle;
        if(!_toggle )
        {
            lookatTarget = null;
            EventManager.TargetLocked(null);
        }
       
    }

    void ZoomToggle(bool _toggle)
    {
    }

    void OnEnable()
    {
       // Applies the stored auto-aim setting each time the component is enabled, before
       // subscribing to later toggles.
       Toggle(Account.Instance.AutoAim);
       EventManager.OnToggleTargeting += Toggle;
       EventManager.OnRequestTargettingLocation += EventManager_OnRequestTargettingLocation;
       EventManager.OnRequestTarget += EventManager_OnRequestTarget;
        TargetHealth.gameObject.SetActive(false);
        PreviousAimCrosshairPos = AimCrosshair.transform.position;

    }

    void OnDisable()
    {
        EventManager.OnToggleTargeting -= Toggle;
        EventManager.OnRequestTargettingLocation -= EventManager_OnRequestTargettingLocation;
        EventManager.OnRequestTarget -= EventManager_OnRequestTarget;
    }

    // Use this for initialization
    void Start() 
	{
        Toggle(Account.Instance.AutoAim);
		mainCam = Camera.main;
		aim = AimCrosshair.GetComponent<Image>();

        int Difficulty = WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty;
        // With the default 500, difficulty 1 gives a sticky amount of 300 and a lock range of 150;
        // difficulty 2 gives 100 and 100.
        stickyTargetAmount = stickyTargetAmount - (200 * Difficulty);         
        lockonRange = 200-(50 * Difficulty);
    }

    void EventManager_OnRequestTargettingLocation(System.Action<Vector2> callback)
    {
        callback(AimCrosshair.transform.position);
    }

    void EventManager_OnRequestTarget(System.Action<Transform> callback)
    {
        callback(curTarget);
    }

    void FixedUpdate()
	{
        ZoomToggle( ZoomDistance == 0 );
        Ray ray = mainCam.ScreenPointToRay(Center.transform.position);
		RaycastHit hit;

		if (Physics.Raycast (ray, out hit, lockonRange, TargetLayer))
		{
            // The root of the hit collider is used, so ship and health lookups cover the whole
            // unit rather than the part that was hit.
            curTarget = hit.collider.transform.root;
            CharacterShip ship = curTarget.GetComponent<CharacterShip>();
            if (ship != null)
            {
                targetSize = ship.ShipSize;
                if (ship.Data != null)
                {
                    Name.gameObject.SetActive(true);
                    Name.text = ship.Data.UIFriendlyName;
                }
                else
                {
                    Name.gameObject.SetActive(false);
                }
            }

			// targetSize changes only when a ship is hit, so a non-ship target keeps the last
			// ship's size, or 25 if none was ever set.
			if(targetSize == 0)
				targetSize = 25;

			curHealth = curTarget.GetComponent<Health>();
			if(curHealth != null)
			{
				TargetHealth.gameObject.SetActive(true);
			}
				
			if(hit.collider.gameObject.layer == LayerMask.NameToLayer("Ally"))
			{
				aim.color = Color.green;
				HealthBar.color = Color.green;
			}
			else
			{

				// Without Health on the root, the nearest Health above the hit collider drives
				// colour and locking, but curHealth stays null, so Update resets the target on the
				// next frame.
				var tehHealth = curHealth != null ? curHealth : hit.collider.gameObject.GetComponentInParent<Health>();
				if(tehHealth != null)
				{
					if(tehHealth.IsAlive())
					{
						aim.color = Color.red;
						HealthBar.color = Color.red;


						// locked stays true until ResetTarget, so aiming at another enemy does not
						// move an existing lock.
						if(!locked)
							LockAim(tehHealth.transform);
						
					}
					else
					{
						aim.color = Color.white;
					}
				}
				else
				{
					aim.color = Color.white;
					// Hits with no Health anywhere skip the target-change broadcast and the
					// distance update.
					return;
				}
			}
		

			if(UseLockOn || (UseZoomLockOn && ZoomDistance != 0))
				EventManager.TargetChanged(curTarget);

			// Feeds DistanceMultiplier in Update, which scales the drift threshold and the panel
			// height.
			distance = hit.distance;
		}
		else
		{
            Debug.DrawRay(ray.origin, ray.direction * 10000, Color.red);
			// A miss keeps any held target; only the crosshair colour resets, and only when
			// nothing is held.
			if(curTarget == null)
				aim.color = Color.white ;
            
		}
	}

	void LockAim(Transform target)
	{
        
        lookatTarget = target;
		locked = true;

		// The lock is broadcast only with auto-aim on, or with zoom lock-on at a non-zero zoom;
		// locked is set internally either way.
		if(UseLockOn || (UseZoomLockOn && ZoomDistance != 0))
			EventManager.TargetLocked(lookatTarget);
	}

	void ResetTarget()
	{
		curTarget = null;
		curHealth = null;

		TargetHealth.gameObject.SetActive(false);
        AimCrosshair.position = Center.position;
        PreviousAimCrosshairPos = AimCrosshair.position;
        // Listeners receive a null target and a null lock so they drop theirs, and the crosshair
        // snaps back to Center.
        EventManager.TargetChanged(curTarget);

		locked = false;
		lookatTarget = null;
		EventManager.TargetLocked(null);
	}

	// Update is called once per frame
	void Update() 
	{

        if ( curTarget != null && curHealth != null)
        {

            // Closer targets give larger values: a hit distance of 50 gives 3, and 150 gives 1.
            float DistanceMultiplier = (1/distance)*150;

            // Releases when the target is dead, when the camera is farther than lockonRange
            // (compared squared), or, when unzoomed, when the squared screen drift divided by
            // DistanceMultiplier exceeds stickyTargetAmount times targetSize. Example: multiplier
            // 1, size 25, sticky 300 releases past a squared drift of 7500, about 87 pixels.
            if (!curHealth.IsAlive()
                || (curTarget.position-mainCam.transform.position).sqrMagnitude > lockonRange* lockonRange
                || (ZoomDistance == 0 && (PreviousAimCrosshairPos-Center.position).sqrMagnitude/DistanceMultiplier > stickyTargetAmount * targetSize)
            )   
            {
                ResetTarget();
            }
            else
            {
                if (mainCam != null)
                {
                    int mult = 1;
                    if (zoomType == CameraZoom.ZoomType.NonZoom)
                        mult = 3;

                    Vector3 targetPosition = mainCam.WorldToScreenPoint(curTarget.position);
                    // The panel sits above the target's screen point by a fixed offset plus a lift
                    // scaled by distance, and by zoom when zoomed: multiplier 3, zoom 2 and mult 1
                    // give 5 + 6 = 11 pixels.
                    TargetHealth.position = (ZoomDistance != 0)? new Vector3(targetPosition.x, targetPosition.y + targetHealthOffset + ((DistanceMultiplier)*mult*ZoomDistance))
                                                                : new Vector3(targetPosition.x, targetPosition.y + targetHealthOffset + (DistanceMultiplier * 10));

                    // Fill is the current-to-start health ratio.
                    HealthBar.fillAmount = curHealth.CurrentHealth / curHealth.StartHealth;
                    PreviousAimCrosshairPos = new Vector3(targetPosition.x, targetPosition.y + (DistanceMultiplier * 3), 0);
                }
            }
        }
        else if (curTarget != null || curHealth != null || TargetHealth.gameObject.activeInHierarchy)
        {
            ResetTarget();
        } 
	}

    
}
