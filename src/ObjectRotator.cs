/*
 * Spins this transform by speed degrees each frame, unscaled by time, but only while a target is
 * assigned.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
    public Transform target;

    public Vector3 speed;

    private Transform myTransform;

    private void Awake()
    {
        myTransform = transform;
    }

    private void Update()
    {
        if (target != null)
        {
            myTransform.Rotate(speed);
        }
    }
}
