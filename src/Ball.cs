/*
 * Projectile that moves forward at speed units per second. When it has travelled range units, or
 * touches any trigger, it spawns ExploPtcl and destroys itself.
 */
using UnityEngine;

[System.Serializable]
public class Ball : MonoBehaviour
{
    public float speed = 200.0f;
    public float range = 400.0f;

    public GameObject ExploPtcl;
    private float dist = 0;

    public virtual void Update()
    {
        transform.Translate(Vector3.forward * Time.deltaTime * speed);

        // Distance is accumulated per frame. At speed 200 and range 400, the ball explodes after
        // about 2 seconds.
        dist += Time.deltaTime * speed;
        if (dist >= this.range)
        {
            GameObject.Instantiate(ExploPtcl, transform.position, transform.rotation);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Any trigger contact explodes the ball, without filtering by what was hit.
    /// </summary>
    public virtual void OnTriggerEnter(Collider other)
    {
        GameObject.Instantiate(ExploPtcl, transform.position, transform.rotation);
        Destroy(gameObject);
    }

    public virtual void Main()
    {
    }
}
