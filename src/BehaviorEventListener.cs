using System;
using UnityEngine;

/// <summary>
/// Sits on a behaviour tree object and passes the tree's attack order on to the ship's guns. The
/// tree sends ShipAttack (for example by SendMessage) with the target.
/// </summary>
public class BehaviorEventListener : MonoBehaviour
{
    public event Action<Transform> OnShipAttack;

    public void ShipAttack(Transform target)
    {
        if (OnShipAttack != null)
            OnShipAttack(target);
    }
}
