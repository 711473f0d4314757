/*
 * Adds forward force along the object's own axis while the nitro key is used and its speed is
 * below maxVelocity. In Impulse mode each key press adds `value` to the speed at once. In
 * Acceleration mode, holding the key adds acceleration on every physics step.
 */
using UnityEngine;

public class VehicleNitro : MonoBehaviour
    {
        public Mode mode;                           //Nitro Mode : acceleration, impulse

        private Rigidbody m_rigidbody;
        public float value = 10;                    //Value of add force to target object when pressing Nitro Button
        public float maxVelocity = 50;              //Max velocity up to which nitro is applied
        public KeyCode key = KeyCode.N;             //Nitro Button

        public enum Mode
        {
            Acceleration,
            Impulse
        }

        private void OnEnable()
        {
            m_rigidbody = GetComponent<Rigidbody>();
        }

        private void Update()
        {
            // Impulse is read in Update because GetKeyDown is true only on the frame the key goes
            // down, which FixedUpdate can miss.
            if (mode == Mode.Impulse)
            {
                if (Input.GetKeyDown(key))
                {
                    if (m_rigidbody.velocity.magnitude < maxVelocity)
                    {
                        // VelocityChange ignores mass: with value 10 a press adds 10 m/s. The
                        // speed check comes first, so 45 m/s becomes 55.
                        m_rigidbody.AddRelativeForce(Vector3.forward * value, ForceMode.VelocityChange);
                    }
                }
            }
        }

        private void FixedUpdate()
        {
            switch (mode)
            {
                case Mode.Acceleration:
                    if (Input.GetKey(key))
                    {
                        if (m_rigidbody.velocity.magnitude < maxVelocity)
                        {
                            // With value 10 and a 0.02 s physics step, each step adds 0.2 m/s for
                            // as long as the key is held.
                            m_rigidbody.AddRelativeForce(Vector3.forward * value, ForceMode.Acceleration);
                        }
                    }
                    break;
            }
        }
    }
