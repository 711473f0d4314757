/*
 * Drives a legged enemy's animation from its NavMeshAgent and lets physics knock it around. Each
 * Update animates movement, turns the leg root (SpawnParent) toward the path, and then checks
 * whether a knockback has settled. AddForce hands the body to the Rigidbody, and ImpulseUpdate
 * hands it back to the agent. Death switches the animator to its dead state with root motion.
 */
using UnityEngine;
using WelbeVel.Utility;
using UnityEngine.AI;

public class EnemyMechAI : Enemy
{
	public NavMeshAgent Navigator;
	public Transform GoundPos;
	public LayerMask GoundLayerMask;
	public float AnimSpeedModifier = 10;

	protected Health _health;
	protected Animator _animator;
	protected float _smoothAnimDir;
	protected float _smoothLegs;
	protected bool gotImpulse = false;
	protected float impulseTimer = 0;

	public Health Health
	{
		get
		{
			if(_health == null)
			{
				_health = transform.GetComponent<Health>();
			}
			return _health;
		}
	}

	public Animator Animator
	{
		get
		{
			if(_animator == null)
			{
				_animator = SpawnParent.GetComponentInChildren<Animator>();
			}
			return _animator;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Health.OnDeath += OnDeath;
		if(Animator != null)
		{
			Animator.SetBool("Dead", false);
			Animator.applyRootMotion = false;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Health.OnDeath -= OnDeath;
	}

	protected virtual void OnDeath()
	{
		if(Animator != null)
		{
			Animator.SetBool("Dead", true);
			Animator.applyRootMotion = true;
		}
	}

	public override void AddForce(Vector3 force, Vector3 position)
	{
		// Without a ground reference, no knockback is applied at all.
		if(GoundPos == null) return;
		if(Navigator != null) Navigator.enabled = false;

		if (Rigidbody != null)
		{
			Rigidbody.isKinematic = false;
			Rigidbody.useGravity = true;
			Rigidbody.AddForceAtPosition(force, position, ForceMode.Impulse);
		}

		// Navigation stays off for at least 3 seconds, and after that until speed drops below 10.
		impulseTimer = 3;
		gotImpulse = true;
	}

	protected override void Update()
	{
		base.Update();
		AnimtionUpdate();

		ImpulseUpdate();
	}

	protected void ImpulseUpdate()
	{
		if(gotImpulse)
		{
			impulseTimer -= Time.deltaTime;
			if(Rigidbody.velocity.magnitude < 10 && impulseTimer < 0)
			{
				Navigator.enabled = true;
				Rigidbody.isKinematic = true;
				Rigidbody.useGravity = false;
				Navigator.isStopped = false;
				gotImpulse = false;
			}
		}
	}

	protected void AnimtionUpdate()
	{
		if(Animator != null)
		{
			if (Health.IsAlive())
			{
				//animationspeed
				Animator.SetFloat("AnimSpeed", 1);

					// Signed about the up axis: negative for a path to the left, positive to the right.
					float angle = Vector3.SignedAngle(Navigator.transform.rotation * Vector3.forward, Navigator.desiredVelocity, Vector3.up);
				float speedDir;
				// An agent speed under about 0.45 (0.2 squared magnitude) counts as standing
				// still.
				if (Navigator.velocity.sqrMagnitude < 0.2f)
                    {
						speedDir = 0;
                    }
                    else
                    {
					if (angle < -90 || angle > 90) { speedDir = -1; }
					else { speedDir = 1; }
				}

				_smoothAnimDir = Mathf.Lerp(_smoothAnimDir, speedDir, Time.deltaTime * 3);
				Animator.SetFloat("Movement", _smoothAnimDir);

				// Folds a backward path onto the legs' forward half, so -120 becomes 60 and 120
				// becomes -60. The legs then face along the path line, and a Movement value of -1
				// plays the walk in reverse.
				if (angle < -90)
				{
					angle = Mathf.Repeat(angle + 180, 180);
				}
				else if (angle > 90)
				{
					angle = -Mathf.Repeat(180 - angle, 180);
				}
				_smoothLegs = Mathf.Lerp(_smoothLegs, angle, Time.deltaTime * 2);
				SpawnParent.localEulerAngles = new Vector3(0, _smoothLegs, 0);
            }
        }
    }
}
