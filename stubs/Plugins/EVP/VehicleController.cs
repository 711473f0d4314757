// Stand-in for the EVP vehicle physics asset (namespace EVP): a vehicle controller that drives the
// GameObject's Rigidbody plainly from its throttle, brake and steering inputs each physics frame.
using UnityEngine;

namespace EVP
{
    /// <summary>A wheel's state as the controller reports it.</summary>
    public class WheelData
    {
        /// <summary>True while the wheel touches the ground (here: while the body is upright).</summary>
        public bool grounded;
    }

    /// <summary>
    /// Each physics frame, while its wheels are grounded (the body upright), the controller sets the
    /// body's velocity along its forward axis (keeping its vertical velocity, dropping sideways
    /// slip): throttle moves the speed toward throttleInput times maxSpeedForward (maxSpeedReverse
    /// when negative), brake slows it toward 0, both at most tireFriction g (the brake also at most
    /// maxBrakeForce / mass); steering turns the body about its up axis at steerInput times
    /// speed / 6 m, no faster than a sideways acceleration of steeringLimitRatio g.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class VehicleController : MonoBehaviour
    {
        const float Gravity = 9.81f;
        const float TurnRadius = 6f;
        const float UprightCos = 0.5f;

        public float maxSpeedForward = 10f;
        public float maxSpeedReverse = 5f;
        public float tireFriction = 1f;
        public float maxBrakeForce = 10000f;
        public float steeringLimitRatio = 1f;
        /// <summary>Kept as set; the stand-in's bodies do not roll.</summary>
        public float antiRoll = 0.2f;

        [Range(-1f, 1f)] public float steerInput;
        [Range(-1f, 1f)] public float throttleInput;
        [Range(0f, 1f)] public float brakeInput;

        readonly WheelData[] wheels = { new WheelData(), new WheelData(), new WheelData(), new WheelData() };
        Rigidbody body;

        /// <summary>The wheels (front left, front right, rear left, rear right).</summary>
        public WheelData[] wheelData { get { return wheels; } }

        /// <summary>Speed along the forward axis in m/s, negative when reversing.</summary>
        public float speed { get { return Body != null ? Vector3.Dot(Body.velocity, transform.forward) : 0f; } }

        Rigidbody Body { get { if (body == null) body = GetComponent<Rigidbody>(); return body; } }

        void FixedUpdate()
        {
            float dt = Time.deltaTime;
            bool grounded = Vector3.Dot(transform.up, Vector3.up) >= UprightCos;
            foreach (var w in wheels) w.grounded = grounded;
            Rigidbody rb = Body;
            if (!grounded || rb == null || rb.isKinematic || dt <= 0f) return;

            Vector3 forward = transform.forward;
            Vector3 velocity = rb.velocity;
            float current = Vector3.Dot(velocity, forward);
            float vertical = (velocity - forward * current).y;
            float grip = Mathf.Max(0f, tireFriction) * Gravity;

            float throttle = Mathf.Clamp(throttleInput, -1f, 1f);
            float next = current;
            if (throttle != 0f)
            {
                float target = throttle > 0f ? throttle * maxSpeedForward : throttle * maxSpeedReverse;
                next = Mathf.MoveTowards(next, target, grip * dt);
            }
            float brake = Mathf.Clamp01(brakeInput);
            if (brake > 0f)
            {
                float decel = Mathf.Min(grip, Mathf.Max(0f, maxBrakeForce) / rb.mass) * brake;
                next = Mathf.MoveTowards(next, 0f, decel * dt);
            }
            rb.velocity = forward * next + Vector3.up * vertical;

            float steer = Mathf.Clamp(steerInput, -1f, 1f);
            if (steer != 0f && next != 0f)
            {
                float turnRate = steer * next / TurnRadius;
                float limit = Mathf.Max(0f, steeringLimitRatio) * Gravity / Mathf.Abs(next);
                turnRate = Mathf.Clamp(turnRate, -limit, limit);
                rb.MoveRotation(Quaternion.AngleAxis(turnRate * dt * Mathf.Rad2Deg, transform.up) * transform.rotation);
            }
        }
    }
}
