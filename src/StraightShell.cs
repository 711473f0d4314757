/*
 * A projectile that flies straight along its facing while DOTween eases its speed from
 * CompleteSpeed down to half of that over five seconds, and that begins to pitch once it is 1000
 * units from where it was fired.
 */
using UnityEngine;
using DG.Tweening;

public class StraightShell : Projectile {
    private Rigidbody rbody;
    private Tween tween;


    public float CompleteSpeed = 25f;
    public Ease EaseType;
    private float speed;

    private Vector3 startpos;

    protected override void Awake()
    {
        base.Awake();
        speed = CompleteSpeed;
        rbody = GetComponent<Rigidbody>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        rbody.velocity = Vector3.zero;
        rbody.angularVelocity = Vector3.zero;
        // Velocity and speed are reset each time the object is enabled, so a reused shell starts
        // at full speed.
        speed = CompleteSpeed;
    }

    public override void SetProjectile(Transform start, Vector3 target, float dam, bool useDamageRadius, System.Action<Vector3> onHitCallback = null)
    {
        base.SetProjectile(start, target, dam, useDamageRadius, onHitCallback);
        startpos = start.position;

        // Killing the earlier tween stops it from writing to speed alongside the new one.
        if (tween != null)
            tween.Kill();


        transform.LookAt(target);

        // With the default of 25, speed goes from its current value to 12.5 over 5 seconds.
        tween = DOTween.To(() => speed, x => speed = x, CompleteSpeed / 2, 5);
    }

    void FixedUpdate()
    {
        rbody.velocity = transform.forward * speed;
        float dist = (startpos - transform.position).sqrMagnitude;
        // Comparing the squared distance with 1000 squared avoids a square root; past that
        // distance the shell pitches about its local x axis at 2.5 degrees per second.
        if (dist > 1000 * 1000)
        {
            transform.Rotate(Vector3.right * Time.deltaTime * 2.5f);

        }
    }

    void Complete()
    {
        tween.Kill();
        SelfDestruct();
    }
}
