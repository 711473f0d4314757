/*
 * Flips a vehicle back onto its wheels when it is stuck. Once a second it checks whether the
 * vehicle is alive, has no grounded wheel and is nearly still. If so, it waits another second and
 * checks again. If the vehicle is still stuck, SetVehicleUpright lifts and re-orients it. A death
 * event stops all coroutines, which ends the repeating check.
 */
using EVP;
using UnityEngine;
using System.Collections;

public class VehicleSelfRighting : MonoBehaviour
{
    private const float UPDATE_FREQUENCY = 1f;          // Callback frequency for rotation check
    private Rigidbody vehicleRigidbody;
    private VehicleController vehicleController;
    protected Health health;

    private void Start()
    {
        vehicleRigidbody = GetComponent<Rigidbody>();
        vehicleController = GetComponent<VehicleController>();
        health = GetComponent<Health>();
        if (health != null)
            health.OnDeath += StopAllCoroutines;

        StartCoroutine(SelfRightingCheck());
    }

    private IEnumerator SelfRightingCheck()
    {
        yield return new WaitForSeconds(UPDATE_FREQUENCY);

        // Without a Health component nothing is checked, because the condition needs health to be
        // non-null.
        if (health != null && health.IsAlive())
        {
            bool grounded = false;
            for (int i = 0; i < vehicleController.wheelData.Length; i++)
            {
                if (vehicleController.wheelData[i].grounded)
                    grounded = true;
            }

            if (!grounded)
            {
                // A squared speed under 0.1 means a speed under about 0.32.
                if (vehicleRigidbody.velocity.sqrMagnitude < 0.1f)
                {
                    yield return new WaitForSeconds(UPDATE_FREQUENCY);
                    for (int i = 0; i < vehicleController.wheelData.Length; i++)
                    {
                        if (vehicleController.wheelData[i].grounded)
                            grounded = true;
                    }

                    if (!grounded)
                    {
                        if (vehicleRigidbody.velocity.sqrMagnitude < 0.1f)
                        {
                            StartCoroutine(SetVehicleUpright());
                        }
                    }
                }
            }
        }
        
        // Each pass starts a fresh coroutine for the next check rather than looping inside this
        // one.
        StartCoroutine(SelfRightingCheck());
    }

    private IEnumerator SetVehicleUpright()
    {
        if (health != null && !health.IsAlive())
            yield return null;
        transform.position = transform.position + Vector3.up * 0.5f;
        // Pitch and roll are zeroed and yaw is turned half round: a vehicle at yaw 30 lying on its
        // roof ends at (0, 210, 0).
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y + 180, 0);
        vehicleRigidbody.velocity = Vector3.zero;
        // Kinematic for one frame, so physics does not act on the body in the frame it is moved.
        vehicleRigidbody.isKinematic = true;
        yield return null;
        vehicleRigidbody.isKinematic = false;
    }
}
