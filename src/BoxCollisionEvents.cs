using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Reports what enters (true) and leaves (false) this object's trigger box.
/// </summary>
public class BoxCollisionEvents : MonoBehaviour
{
    [Serializable]
    public class CollisionEvent : UnityEvent<Collider, bool> { }

    public CollisionEvent OnCollision = new CollisionEvent();

    void OnTriggerEnter(Collider other)
    {
        OnCollision.Invoke(other, true);
    }

    void OnTriggerExit(Collider other)
    {
        OnCollision.Invoke(other, false);
    }
}
