/*
 * Selects a behaviour tree for an enemy from the AI list by its AIType and pushes inspector
 * settings into that tree's variables. In edit mode, Update keeps the child BehaviorTree's
 * external behaviour in step with the chosen type. In play mode, Start assigns the tree once and
 * then calls SetVariables. SetVariables renames the object and writes the player, optional speed
 * and tag, and the values for the chosen type's branch, keyed by variable names the tree must
 * define.
 */
using UnityEngine;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

[ExecuteInEditMode]
[System.Serializable]
public class SetAI : MonoBehaviour
{

    public AIType aiType;

#region Tanks
    [HideInInspector]
    public SharedGameObjectList _PatrolWayPoints;
    /// <summary>
    /// The inspector-side list is copied into _PatrolWayPoints.Value when the Patrol type starts.
    /// </summary>
    public List<GameObject> PatrolWayPoints = new List<GameObject>();
    public bool SetSpeed;
    [HideInInspector]
    public SharedFloat _Speed;
    public float Speed = 20f;
    public bool SetTargetTag;
    public string TargetTag;

#endregion
#region Convoy
    [HideInInspector]
    public SharedGameObjectList _ConvoyRoute;
    [HideInInspector]
    public SharedGameObject _ConvoyWayPoint;
    [HideInInspector]
    public SharedGameObject _ConvoyToDefend;
    [HideInInspector]
    public SharedBool _ConvoyIsAlone;
    [HideInInspector]
    public SharedBool _ConvoyRouteToTarget;

    public GameObject ConvoyWayPoint;
    public GameObject ConvoyToDefend;
    public bool ConvoyIsAlone = true;
    public bool ConvoyRouteToTarget;
    public List<GameObject> ConvoyRoute = new List<GameObject>();

#endregion

#region Invader

    [HideInInspector]
    public SharedBool _InvaderGetPosFromGlobalVar;
    public bool GetPosFromGlobalVar;
    /// <summary>
    /// When false, neither Start nor Update touches the behaviour tree, and SetVariables never
    /// runs.
    /// </summary>
    public bool assignAiType = true;
    [HideInInspector]
    public SharedTransform _InvaderAttackPosition;
    public Transform InvaderAttackPosition;
    public bool MoveToAttackPosition;
#endregion

#region SeriCore
    [HideInInspector]
    public SharedString _TargetTag;
    private BehaviorTree behavoirTree;
    private ExternalBehaviorTree aiTree;
    /// <summary>
    /// The list is indexed by the enum's integer value, so its order must follow the AIType
    /// declaration order.
    /// </summary>
    public List<ExternalBehaviorTree> AI = new List<ExternalBehaviorTree>();

#endregion
    private void Start()
    {
        if (Application.isPlaying && assignAiType)
        {
            // A type whose index is past the end of AI throws ArgumentOutOfRangeException.
            aiTree = AI[(int)aiType];
            // A BehaviorTree must exist on this object or a child, or the next line throws.
            behavoirTree = this.GetComponentInChildren<BehaviorTree>();
            behavoirTree.ExternalBehavior = aiTree;

            // The external behaviour is assigned before its variables are written, so the values
            // go into the newly chosen tree.
            SetVariables();
        }
    }

    private void Update()
    {

        // The ExecuteInEditMode attribute makes this run in the editor, so changing aiType in the
        // inspector immediately swaps the tree's external behaviour.
        if (!Application.isPlaying && assignAiType)
        {
            aiTree = AI[(int)aiType];
            behavoirTree = this.GetComponentInChildren<BehaviorTree>();
            behavoirTree.ExternalBehavior = aiTree;
        }
    }

    private void SetVariables()
    {

        SetName();

        // The found GameObject is implicitly wrapped in a SharedGameObject, and only its Value is
        // passed on.
        SharedGameObject _player = GameObject.FindWithTag("Player");
        behavoirTree.SetVariableValue("Player", _player.Value);

        if (SetSpeed)
        {
            _Speed.Value = Speed;
            behavoirTree.SetVariableValue("Speed", _Speed.Value);
        }
        if (SetTargetTag)
        {
            _TargetTag.Value = TargetTag;
            behavoirTree.SetVariableValue("TargetTag", _TargetTag.Value);
        }


        #region Tanks

        // Invader and Boss read the same GetPosFromGlobalVar and attack-position fields, but
        // Invader writes the position under "AttackTarget" while Boss writes it under
        // "AttackPosition".
        switch (aiType)
        {
            case AIType.Invader:

                _InvaderGetPosFromGlobalVar.Value = GetPosFromGlobalVar;
                behavoirTree.SetVariableValue("GetPosFromGlobalVar", _InvaderGetPosFromGlobalVar.Value);
                if (!GetPosFromGlobalVar)
                {
                    // The Transform is implicitly converted to a new SharedTransform, replacing
                    // the previous shared instance.
                    _InvaderAttackPosition = InvaderAttackPosition;
                    behavoirTree.SetVariableValue("AttackTarget", _InvaderAttackPosition.Value);
                }
                break;
            case AIType.Patrol:

                // The shared list is cleared and refilled, so the tree receives exactly the
                // inspector waypoints.
                _PatrolWayPoints.Value.Clear();
                for (int i = 0; i < PatrolWayPoints.Count; i++)
                {
                    _PatrolWayPoints.Value.Add(PatrolWayPoints[i]);
                }

                behavoirTree.SetVariableValue("Patrol", _PatrolWayPoints.Value);
                break;
            #endregion

            #region Convoy
            case AIType.Convoy:

                // Without a waypoint, the tree keeps whatever "WayPoint" value it already had.
                if (ConvoyWayPoint != null)
                {
                    _ConvoyWayPoint.Value = ConvoyWayPoint;
                    behavoirTree.SetVariableValue("WayPoint", _ConvoyWayPoint.Value);
                }

                _ConvoyIsAlone.Value = ConvoyIsAlone;
                behavoirTree.SetVariableValue("IsAlone", _ConvoyIsAlone.Value);

                _ConvoyRouteToTarget = ConvoyRouteToTarget;
                behavoirTree.SetVariableValue("UseRouteToTarget", _ConvoyRouteToTarget.Value);

                // The route is pushed only when it has two or more points, so with zero or one
                // point "RouteToTarget" keeps its previous value.
                if (ConvoyRoute.Count > 1)
                {
                    _ConvoyRoute.Value.Clear();
                    for (int i = 0; i < ConvoyRoute.Count; i++)
                    {
                        _ConvoyRoute.Value.Add(ConvoyRoute[i]);
                    }
                    behavoirTree.SetVariableValue("RouteToTarget", _ConvoyRoute.Value);
                }
                break;
            case AIType.ConvoyDefence:

                if (ConvoyWayPoint != null)
                {
                    _ConvoyWayPoint.Value = ConvoyWayPoint;
                    behavoirTree.SetVariableValue("WayPoint", _ConvoyWayPoint.Value);
                }

                if (ConvoyToDefend != null)
                {
                    _ConvoyToDefend.Value = ConvoyToDefend;
                    behavoirTree.SetVariableValue("Convoy", _ConvoyToDefend.Value);
                }

                _player = GameObject.FindWithTag("Player");
                behavoirTree.SetVariableValue("Player", _player.Value);
                // Only ConvoyDefence agents register themselves with EventManager as nav agents.
                EventManager.RegisterNavAgent(this.transform);
                break;

            #endregion
            #region BossAI
            case AIType.Boss:
                _InvaderGetPosFromGlobalVar.Value = GetPosFromGlobalVar;
                behavoirTree.SetVariableValue("GetPosFromGlobalVar", _InvaderGetPosFromGlobalVar.Value);
                if (!GetPosFromGlobalVar)
                {
                    _InvaderAttackPosition = InvaderAttackPosition;
                    behavoirTree.SetVariableValue("AttackPosition", _InvaderAttackPosition.Value);
                }
                // Boss is the only branch that sets "MoveToTargetPosition".
                behavoirTree.SetVariableValue("MoveToTargetPosition", MoveToAttackPosition);
                break;
                #endregion
        }


    }

    private void SetName()
    {
        // Appends the AI type name, stripped of "Tank" and "AI", to the object's name. For
        // example, an object "Enemy" with type Boss becomes "Enemy Boss". Each call appends again.
        string objectName = transform.name;
        string aiName = aiType.ToString();

        if (aiName.Contains("Tank"))
        {
            aiName = aiName.Replace("Tank", string.Empty);
        }

        if (aiName.Contains("AI"))
        {
            aiName = aiName.Replace("AI", string.Empty);
        }

        transform.name = objectName + " " + aiName;
    }
}
