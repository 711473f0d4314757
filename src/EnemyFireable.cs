/*
 * Aims and fires an enemy's guns when its behavior listener raises a ship-attack event, and leads
 * shots at the player above Easy. OnEnable subscribes FireCommand to that event and settles the
 * difficulty. FireCommand picks an aim point: either a target's position or the player's position
 * projected ahead by GetProjectedPosition. OnFireCommand fires through the base class and then
 * yaws every gun toward that point. The public polling methods ask every gun and report whether
 * all of them succeeded.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class EnemyFireable : Fireable
{
	public BehaviorEventListener BehaviorAgent;

    /// <summary>
    /// OnEnable only ever raises this value. It keeps the higher of the value from SetDifficulty
    /// and the global scene difficulty, compared by enum order.
    /// </summary>
    private DifficultyType difficulty;

    private Player player;

    private float projectTime = -10f;


    /// <summary>
    /// Last lead point. It stays zero until a projection is made, and FireCommand treats zero as
    /// "aim directly".
    /// </summary>
    private Vector3 projectedPosition = Vector3.zero;

    void OnEnable()
	{
        if (!BehaviorAgent) BehaviorAgent = GetComponentInChildren<BehaviorEventListener>();
        if (BehaviorAgent != null)
            BehaviorAgent.OnShipAttack += FireCommand;
        else
            Debug.LogError("Behaviour agent cannot be found!");

        DifficultyType currentDifficulty = (DifficultyType)Singleton<LoadInScenes>.Instance.Difficulty;

        if (currentDifficulty > difficulty)
        {
            difficulty = currentDifficulty;
        }

        switch (difficulty)
        {
            // Only these two levels track the registered player, so a Player is cached before the
            // first lead shot.
            case DifficultyType.Hard:
            case DifficultyType.Veteran:
                EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
                break;
        }
    }

	void OnDisable()
	{
		BehaviorAgent.OnShipAttack -= FireCommand;

        switch (difficulty)
        {
            case DifficultyType.Hard:
            case DifficultyType.Veteran:
                EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
                break;
        }
    }

	public void SetDifficulty(DifficultyType type)
	{
		difficulty = type;
	}

    protected override void Start()
    {
        base.Start();
    }

    private void EventManager_OnRegisterPlayer(Transform item)
    {
        player = item.GetComponent<Player>();
    }

    protected override GameObject SpawnProjectile()
    {
        GameObject projectile = EventManager.RequestSpawnProjectile(shell);
        SetLayer(projectile);
        return projectile;
    }

	protected override void SetLayer(GameObject go)
	{
		go.SetLayerRecursively(LayerMask.NameToLayer("EnemyFire"));
    }

	void FireCommand(Transform target)
	{
        Vector3 targetPos = !target.CompareTag("Player") ? target.position : GetProjectedPosition(difficulty);

        // A player target with no projection made yet (zero) is aimed at directly.
        OnFireCommand(targetPos == Vector3.zero ? target.position : targetPos);
	}

    /// <summary>
    /// Leads the player along its facing. At a distance of 300 with an assumed shell speed of 150,
    /// flight time is 2, so the point lies 2 × 1.5 = 3 units ahead along the unit forward vector.
    /// Easy returns the cached point unchanged.
    /// </summary>
    Vector3 GetProjectedPosition(DifficultyType type)
    {
        if (type == DifficultyType.Easy || projectTime + 1f > Time.time)
        {
            return projectedPosition;
        }

        // Falls back to a tag search when no player was registered.
        if (player == null)
        {
            player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        }

        if (player == null)
        {
            return projectedPosition;
        }

        Vector3 playerForward = player.transform.forward;
        float distance = Vector3.Distance(player.transform.position, transform.position);

        float shellSpeed = 150f;

        float time = distance / shellSpeed;

        projectedPosition = player.transform.position + time * 1.5f * playerForward;
        return projectedPosition;
    }

	/// <summary>
	/// Only the position reaches the base call. The guns are then turned by the horizontal heading
	/// alone.
	/// </summary>
	protected override void OnFireCommand(Vector3 targetPosition, Transform target = null, bool noSpread = false)
	{
		base.OnFireCommand(targetPosition);

		float angle = Quaternion.LookRotation(targetPosition - transform.position).eulerAngles.y;
		for (int i = 0; i < Guns.Count; i++)
		{
			Guns[i].Rotate(angle);
		}
	}

	/// <summary>
	/// Every gun is asked even after one fails, so all keep turning each call. The result is true
	/// only if all succeed, and also when Guns is empty.
	/// </summary>
	public bool LockOnTarget(Transform target)
	{
		bool reached = true;
		for (int i = 0; i < Guns.Count; i++)
		{
			if (!Guns[i].LockOnTarget(target))
				reached = false;
		}
		return reached;
	}

	public bool SetGunRotation(Quaternion rotation, bool localRotation = false)
	{
		bool reached = true;
		for (int i = 0; i < Guns.Count; i++)
		{
			if (!Guns[i].Rotate(rotation, localRotation))
				reached = false;
		}
		return reached;
	}

	public bool CanHitTarget(Transform target, LayerMask layerMask)
	{
		bool canHit = true;
		for (int i = 0; i < Guns.Count; i++)
		{
			if (!Guns[i].CanHitTarget(target, layerMask))
				canHit = false;
		}
		return canHit;
	}
}
