/*
 * Yaws the turret about its local Y axis at speed degrees per second while D or A is held, with no
 * angle limit; the default speed is 30.
 */
using System;
using UnityEngine;

[Serializable]
public class MoveTurret : MonoBehaviour
{
    public float speed;

    public MoveTurret()
    {
        speed = 30f;
    }

    public virtual void Update()
    {
        if (Input.GetKey(KeyCode.D))
        {
            transform.Rotate(new Vector3(0f, speed * Time.deltaTime, 0f));
        }
        if (Input.GetKey(KeyCode.A))
        {
            transform.Rotate(new Vector3(0f, -speed * Time.deltaTime, 0f));
        }
    }

    public virtual void Main()
    {
    }
}
