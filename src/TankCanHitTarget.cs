/*
 * Behavior-tree action that reports whether a matching weapon on the owning ship can hit the
 * shared target. OnAwake finds the ship through the helper component's root object. OnUpdate fails
 * when there is no ship or no target. Otherwise it walks the ship's fireables and succeeds on the
 * first enemy fireable that can hit. When CanFail is set, it fails on the first one that cannot.
 */
using UnityEngine;
using UnityEngine.AI;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;


[TaskCategory ("Tank Action"), TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
public class TankCanHitTarget : Action
{
    public bool AllGuns;
    public SlotType SlotType;
    public LayerMask LayerMask;
    /// <summary>
    /// When false, a fireable that cannot hit is passed over so later ones get a chance, and the
    /// task ends up Running instead of failing.
    /// </summary>
    public bool CanFail = true;
    public SharedGameObject Target;
    protected CharacterShip _characterShip;
    protected BehaviorHelper _behaviorHelper;
    public override void OnAwake()
    {
        _behaviorHelper = gameObject.GetComponent<BehaviorHelper>();
        if (_behaviorHelper != null)
        {
            // The ship is taken from the helper's root object, not from this object; if it is
            // missing, every update fails.
            _characterShip = _behaviorHelper.RootGameObject.GetComponent<CharacterShip>();
        }
        else
        {
            Debug.LogError("There is no BehaviorHelper in the behavior tree");
        }
    }
    public override TaskStatus OnUpdate()
    {
        if (_characterShip == null || Target.Value == null)
        {
            return TaskStatus.Failure;
        }
        foreach (var fireable in _characterShip.Fireables)
        {
            // AllGuns makes every fireable a candidate, whatever its slot type. Empty entries are
            // skipped.
            if (fireable != null && (fireable.SlotType == SlotType || AllGuns))
            {

                // Only enemy fireables are asked; other kinds are skipped without affecting the
                // result.
                if (fireable != null && fireable is EnemyFireable)
                {
                    var enemyFireable = (EnemyFireable)fireable;
                    if (enemyFireable.CanHitTarget(Target.Value.transform, LayerMask))
                    {
                        return TaskStatus.Success;
                    }
                    else if(CanFail)
                    {
                        return TaskStatus.Failure;
                    }
                }
            }

        }

        // Reached when no candidate decided the result, including an empty fireable list, so the
        // tree evaluates this task again next tick.
        return TaskStatus.Running;
    }
}
