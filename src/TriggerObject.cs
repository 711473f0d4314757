using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trigger sphere added at run time that tells whether anything is inside it. Its layer decides
/// what it reacts to.
/// </summary>
public class TriggerObject : MonoBehaviour
{
    public event Action OnTriggerEnterEvent;
    public event Action OnTriggerExitEvent;
    public event Action OnTriggerEmptyEvent;
    public event Action<Transform> OnTransformEnterEvent;

    private const float DEFAULT_RADIUS = 5f;

    private SphereCollider _trigger;
    private List<Collider> _colliders = new List<Collider>();
    private bool _isEmpty = true;

    /// <summary>
    /// True while no collider is inside. It can be set false until the next exit, for something
    /// placed here that the trigger has not seen yet.
    /// </summary>
    public bool IsEmpty
    {
        get
        {
            // Objects destroyed or switched off inside never send an exit.
            if (_colliders.RemoveAll(IsGone) > 0 && _colliders.Count == 0)
                _isEmpty = true;

            return _isEmpty;
        }
        set
        {
            _isEmpty = value;
        }
    }

    void Awake()
    {
        _trigger = gameObject.AddComponent<SphereCollider>();
        _trigger.isTrigger = true;
        _trigger.radius = DEFAULT_RADIUS;
    }

    public void SetRadius(float radius)
    {
        _trigger.radius = radius;
    }

    public void SetLayer(int layer)
    {
        gameObject.layer = layer;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!_colliders.Contains(other))
            _colliders.Add(other);

        _isEmpty = false;

        if (OnTriggerEnterEvent != null)
            OnTriggerEnterEvent();

        if (OnTransformEnterEvent != null)
            OnTransformEnterEvent(other.transform);
    }

    void OnTriggerExit(Collider other)
    {
        _colliders.Remove(other);
        _colliders.RemoveAll(IsGone);

        if (OnTriggerExitEvent != null)
            OnTriggerExitEvent();

        if (_colliders.Count == 0)
        {
            _isEmpty = true;

            if (OnTriggerEmptyEvent != null)
                OnTriggerEmptyEvent();
        }
    }

    private static bool IsGone(Collider collider)
    {
        return collider == null || !collider.gameObject.activeInHierarchy;
    }
}
