/*
 * Chooses a target for an automatic turret. The player's selected target, received through
 * OnTargetChanged, wins while it is in range and a ray on ViewLayer reaches its root first.
 * Otherwise Update keeps the current enemy while it stays in range and is not blocked, and
 * switches to any nearer visible enemy. That enemy list is filled by OnRegisterEnemy and trimmed
 * by OnEnemyKilled. GetTarget returns the result of the latest Update or target change, using
 * squared distances to each BoundsBox's closest point where one exists.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.BoundsBox;

public class PlayerTurretAI : MonoBehaviour
{
    public LayerMask ViewLayer;

    /// <summary>
    /// Caches an enemy's root transform, its BoundsBox and its last squared distance. Distance
    /// starts at infinity, so an entry that has not been measured never counts as nearer.
    /// </summary>
    private class TurretEnemy
    {
        public Transform Enemy;
        public float Distance;
        public BoundsBox BoundsBox;

        public TurretEnemy(Transform enemy)
        {
            this.Enemy = enemy;
            Distance = float.PositiveInfinity;
            BoundsBox = this.Enemy.GetComponent<BoundsBox>();
        }
    }

    private List<TurretEnemy> enemyList = new List<TurretEnemy>();
    /// <summary>
    /// Mirrors enemyList.Count; register and kill handlers change both together.
    /// </summary>
    private int enemyListCount;
    /// <summary>
    /// -1 means no enemy target; otherwise an index into enemyList.
    /// </summary>
    private int currentTargetIndex;
    private Ray ray;
    private RaycastHit hit;
    private Vector3 enemyClosestPoint;
    /// <summary>
    /// Compared with squared distances, so the effective range is 100 units. Example: an enemy 120
    /// away gives 14400, which exceeds 10000 and is out of range. Raycasts use 10000 as their
    /// length.
    /// </summary>
    private const float VIEW_DISTANCE = 10000;

    Transform _transform;
    Transform playerTarget;
    BoundsBox playerBoundsBox;
    bool usePlayerTarget;

    void Awake()
    {
        EventManager.OnRegisterEnemy += OnRegisterEnemy;
        EventManager.OnEnemyKilled += OnEnemyKilled;
        EventManager.OnTargetChanged += OnTargetChanged;

        enemyListCount = 0;
        currentTargetIndex = -1;
        _transform = transform;
        usePlayerTarget = false;
    }

    void OnDestroy()
    {
        EventManager.OnRegisterEnemy -= OnRegisterEnemy;
        EventManager.OnEnemyKilled -= OnEnemyKilled;
        EventManager.OnTargetChanged -= OnTargetChanged;
    }

    void Update()
    {
        // Player target
        if (playerTarget != null)
        {
            // The player's target is re-checked every frame. When it is visible, Update returns
            // early, so enemy distances and currentTargetIndex are left untouched that frame.
            enemyClosestPoint = (playerBoundsBox == null) ? playerTarget.position : playerBoundsBox.ClosestPoint(_transform.position);

            if (Vector3.SqrMagnitude(enemyClosestPoint - _transform.position) < VIEW_DISTANCE)
            {
                Debug.DrawRay(transform.position, enemyClosestPoint - _transform.position, Color.magenta);
                ray = new Ray(transform.position, enemyClosestPoint - _transform.position);
                if (Physics.Raycast(ray, out hit, VIEW_DISTANCE, ViewLayer))
                {
                    // Comparing roots means a hit on any child collider of the target counts as a
                    // clear line of sight.
                    if (hit.transform.root == playerTarget)
                    {
                        usePlayerTarget = true;
                        return;
                    }
                }
            }
        }

        // Reached when there is no player target, or it is out of range or blocked.
        usePlayerTarget = false;
        // Turret target
        // Calculate current target distance
        if (currentTargetIndex != -1)
        {
            enemyClosestPoint = (enemyList[currentTargetIndex].BoundsBox == null) ? enemyList[currentTargetIndex].Enemy.position : enemyList[currentTargetIndex].BoundsBox.ClosestPoint(_transform.position);

            enemyList[currentTargetIndex].Distance = Vector3.SqrMagnitude(enemyClosestPoint - _transform.position); ;
            // Check if to far away or have obstrucktions
            if (enemyList[currentTargetIndex].Distance > VIEW_DISTANCE)
            {
                currentTargetIndex = -1;
            }
            else
            {
                Debug.DrawRay(transform.position, enemyClosestPoint - _transform.position, Color.blue);
                ray = new Ray(transform.position, enemyClosestPoint - _transform.position);
                if (Physics.Raycast(ray, out hit, VIEW_DISTANCE, ViewLayer))
                {
                    if (hit.transform.root != enemyList[currentTargetIndex].Enemy)
                    {
                        currentTargetIndex = -1;
                    }
                }
            }
        }

        // Get closest object in range
        // New target
        for (int i = 0; i < enemyListCount; i++)
        {
            // The current target is skipped because it was measured above. A candidate must be in
            // range, closer than the current pick (or there is none) and visible. Because a switch
            // updates currentTargetIndex inside the loop, later entries are compared with the
            // newest pick.
            if (i != currentTargetIndex)
            {
                enemyClosestPoint = (enemyList[i].BoundsBox == null) ? enemyList[i].Enemy.position : enemyList[i].BoundsBox.ClosestPoint(_transform.position);

                enemyList[i].Distance = Vector3.SqrMagnitude(enemyClosestPoint - _transform.position);
                if (enemyList[i].Distance < VIEW_DISTANCE)
                {
                    if (currentTargetIndex == -1 || enemyList[i].Distance < enemyList[currentTargetIndex].Distance)
                    {
                        Debug.DrawRay(transform.position, enemyClosestPoint - _transform.position, Color.black);
                        ray = new Ray(transform.position, enemyClosestPoint - _transform.position);
                        if (Physics.Raycast(ray, out hit, VIEW_DISTANCE, ViewLayer))
                        {
                            if (hit.transform.root == enemyList[i].Enemy)
                            {
                                currentTargetIndex = i;
                            }
                        }
                    }
                }
            }
        }
    }

    public Transform GetTarget()
    {
        if (usePlayerTarget)
        {
            return playerTarget;
        }
        else
        {
            if (currentTargetIndex == -1)
            {
                return null;
            }
            return enemyList[currentTargetIndex].Enemy;
        }
    }

    void OnEnemyKilled(Transform enemy)
    {
        // Entries are matched by root, and the target index is shifted to follow the removal.
        // Example: current 3, killed 1 gives 2; current 1, killed 3 stays 1; current 3, killed 3
        // gives -1; -1 stays -1.
        int index = enemyList.FindIndex(x => x.Enemy == enemy.root);
        if (index != -1)
        {
            enemyList.RemoveAt(index);
            enemyListCount = enemyListCount - 1;
            currentTargetIndex = (currentTargetIndex == index) ? -1 : ((currentTargetIndex <= index) ? currentTargetIndex : currentTargetIndex - 1);
        }
    }

    void OnRegisterEnemy(Transform enemy)
    {
        // There is no duplicate check, so registering an enemy twice adds two entries, and a kill
        // removes only the first.
        enemyList.Add(new TurretEnemy(enemy.root));
        enemyListCount = enemyListCount + 1;
    }

    void OnTargetChanged(Transform target)
    {
        // A null target clears the player target. Otherwise the root and its BoundsBox are cached
        // and visibility is checked at once, so GetTarget is correct before the next Update.
        if (target == null)
        {
            usePlayerTarget = false;
            playerTarget = null;
        }
        else
        {
            playerTarget = target.root;
            playerBoundsBox = playerTarget.GetComponent<BoundsBox>();

            enemyClosestPoint = (playerBoundsBox == null) ? playerTarget.position : playerBoundsBox.ClosestPoint(_transform.position);

            if (Vector3.SqrMagnitude(enemyClosestPoint - _transform.position) < VIEW_DISTANCE)
            {
                Debug.DrawRay(transform.position, enemyClosestPoint - _transform.position, Color.magenta);
                ray = new Ray(transform.position, enemyClosestPoint - _transform.position);
                if (Physics.Raycast(ray, out hit, VIEW_DISTANCE, ViewLayer))
                {
                    if (hit.transform.root == playerTarget)
                    {
                        usePlayerTarget = true;
                        return;
                    }
                }
            }
            usePlayerTarget = false;
        }
    }
}
