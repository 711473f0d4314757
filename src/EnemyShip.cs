/*
 * Moves an enemy ship from its NavMeshAgent's desired velocity instead of from physics, which the
 * empty FixedUpdate turns off. Each Update runs Navigation and then pins the agent to the ship's
 * origin. Navigation turns that velocity into smoothed speed and rotation plus steering, throttle
 * and brake inputs.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.AI;

public class EnemyShip : CharacterShip
{
    public NavMeshAgent Navigator;

    public float shipSteeringInput = 0, shipThrottleInput = 0, shipBrakeInput = 0;

    protected override void Start()
    {
        base.Start(); 
        Navigator.speed = Speed;
    }

    protected override void Update()
    {
        base.Update();
        Navigation();

        Navigator.transform.localPosition = Vector3.zero;
        Debug.Log(Navigator.velocity);
    }

    protected override void FixedUpdate()
    {
    }

    protected override void Navigation()
    {
        Vector3 inputEncoded = transform.InverseTransformDirection(Navigator.desiredVelocity);

		float newSpeed = inputEncoded.z;
        if (newSpeed != currentSpeed)
        {
            currentSpeed = Mathf.Lerp(currentSpeed, newSpeed,
                Time.deltaTime * Acceleration);
        }

        shipThrottleInput = 0;
        shipBrakeInput = 0;

        // Worked case: a local desired velocity of (5, 0, 5.5) gives steering 0.5. Since z is
        // positive, throttle is 5.5 − 5 = 0.5. When sideways motion exceeds forward motion,
        // throttle or brake is zero.
        shipSteeringInput = Mathf.Clamp(transform.InverseTransformDirection(Navigator.desiredVelocity).x / 10, -1, 1);

        if (inputEncoded.z > 0f)
        {
            shipThrottleInput
            = Mathf.Clamp(Mathf.Abs(transform.InverseTransformDirection(Navigator.desiredVelocity).z)- Mathf.Abs(transform.InverseTransformDirection(Navigator.desiredVelocity).x), 0, 1);

        }
        else
        {
            shipBrakeInput
            = Mathf.Clamp(Mathf.Abs(transform.InverseTransformDirection(Navigator.desiredVelocity).z)- Mathf.Abs(transform.InverseTransformDirection(Navigator.desiredVelocity).x), 0, 1);
        }


        if(inputEncoded.x != currentRotation)
        {
            currentRotation = Mathf.Lerp(currentRotation, inputEncoded.x,
                Time.deltaTime * RotationSpeed);
        }
    }
}
