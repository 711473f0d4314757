/*
 * On each enable, subscribes to player registration and stores the registered Player's object as
 * the behavior tree's FollowTarget.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class GetPlayerTestScript : MonoBehaviour
{

    public BehaviorTree BehaviorTree;

    void OnEnable()
    {
        EventManager.OnRegisterPlayer += RegisterPlayer;
    }

    private void RegisterPlayer(Transform trans)
    {
        var go = new SharedGameObject();
        go.Value = trans.GetComponent<Player>().gameObject;
        BehaviorTree.SetVariable("FollowTarget", go);
    }

}
