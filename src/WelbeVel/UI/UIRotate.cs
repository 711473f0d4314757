/*
 * Spins a transform every frame by a fixed Euler step, using its own transform when no target is
 * assigned.
 */
using UnityEngine;

namespace WelbeVel.UI
{
    public class UIRotate : MonoBehaviour
    {
        public Transform target;
        public Vector3 speed;

        void Awake()
        {
            if(target == null)
            {
                target = transform;
            }
        }
        void Update()
        {
            if (target != null)
            {
                // The step is applied once per frame without Time.deltaTime, so turning speed
                // follows the frame rate.
                target.Rotate(speed);
            }
        }
    }
}
