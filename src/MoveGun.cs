/*
 * Pitches the gun about its local X axis while W or S is held, at speed degrees per second
 * (default 15). It tracks the accumulated angle in curRotation and stops stepping once that passes
 * -5 or 45.
 */
using System;
using UnityEngine;

[Serializable]
public class MoveGun : MonoBehaviour
{
    public float speed;

    public float curRotation;

    public MoveGun()
    {
        speed = 15f;
    }

    public virtual void Update()
    {
        if (Input.GetKey(KeyCode.W) && curRotation > -5f)
        {
            transform.Rotate(new Vector3(speed * Time.deltaTime, 0f, 0f));
            curRotation -= speed * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.S) && curRotation < 45f)
        {
            transform.Rotate(new Vector3(-speed * Time.deltaTime, 0f, 0f));
            curRotation += speed * Time.deltaTime;
        }
    }

    public virtual void Main()
    {
    }
}
