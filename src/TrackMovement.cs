/*
 * Animates tank tracks and road wheels from the vehicle controller's steering and speed.
 * Initialize must run first: it reads track renderers and speeds from a child ShipInfo and
 * collects each track's children as wheels, giving each a random starting spin. Update then picks
 * a case: turning on the spot, turning while moving, driving forward, or reversing or standing. It
 * advances a texture offset per side, rotates the wheels to match, and writes the offsets to both
 * track materials.
 */
using UnityEngine;
using EVP;
using System;

public class TrackMovement : MonoBehaviour
{

    public Renderer LeftTrack;
    Transform[] LeftWheels;

    public Renderer RightTrack;
    Transform[] RightWheels;

    public float ScrollSpeed = 1f;
    public float RotationSpeed = 700f;
    public float CompensationSpeed = .5f;
    float OnSpotTurnSpeed = .15f;
    float leftOffset;
    float rightOffset;
    VehicleController controller;
    /// <summary>
    /// False until Initialize finds a ShipInfo with at least two tracks; Update does nothing while
    /// it is false.
    /// </summary>
    bool initialized;


    public void Initialize()
    {
        controller = GetComponent<VehicleController>();

        ShipInfo ship = GetComponentInChildren<ShipInfo>();
        if (ship == null)
        {
            initialized = false;
            return;
        }
        
        // With fewer than two tracks the component stays inactive, and the controller fetched
        // above goes unused.
        if (ship.Tracks.Length >= 2)
        {
            LeftTrack = ship.Tracks[0];
            RightTrack = ship.Tracks[1];
            ScrollSpeed = ship.TrackScrollSpeed;
            RotationSpeed = ship.TrackRotationSpeed;
            initialized = true;

            if (LeftTrack.transform.childCount !=0)
            {
                LeftWheels = new Transform[LeftTrack.transform.childCount];
                for (int i = 0; i < LeftWheels.Length; i++)
                {
                    LeftWheels[i] = LeftTrack.transform.GetChild(i);
                    // Each wheel starts at a whole-degree angle from 0 to 359 about its local x
                    // axis.
                    LeftWheels[i].Rotate(new Vector3(UnityEngine.Random.Range(0, 360), 0, 0));
                }
            }

            if (RightTrack.transform.childCount != 0)
            {
                RightWheels = new Transform[RightTrack.transform.childCount];
                for (int i = 0; i < RightWheels.Length; i++)
                {
                    RightWheels[i] = RightTrack.transform.GetChild(i);
                    RightWheels[i].Rotate(new Vector3(UnityEngine.Random.Range(0,360),0,0));
                }
            }
        }
    }

    void Update()
    {
        if (!initialized) return;

        if (controller.steerInput != 0)
        {
            // Below 0.2 speed a turn counts as on the spot: the tracks scroll in opposite
            // directions at the fixed OnSpotTurnSpeed fraction of ScrollSpeed.
            bool onSpotTurn = Mathf.Abs(controller.speed) < .2f;

            if (controller.steerInput < 0) // left
            {
                if (onSpotTurn)
                {
                    float speed = ScrollSpeed * Time.deltaTime * OnSpotTurnSpeed;
                    leftOffset += speed;
                    rightOffset -= speed;
                    RotateWheels(LeftWheels, -1, speed);
                    RotateWheels(RightWheels, 1, speed);
                }
                else
                {
                    // delta is the speed as a fraction of forward maximum, clamped to 0..1, and
                    // the inner track runs at CompensationSpeed of the outer. Example: max 20,
                    // speed 10, ScrollSpeed 1 and a 0.02 s frame give 0.01 on the right and 0.005
                    // on the left.
                    float delta = Mathf.InverseLerp(0, controller.maxSpeedForward, controller.speed);
                    float speed = ScrollSpeed * Time.deltaTime * delta;
                    leftOffset -= speed * CompensationSpeed;
                    rightOffset -= speed;
                    RotateWheels(LeftWheels, 1, speed * CompensationSpeed);
                    RotateWheels(RightWheels, 1, speed);
                }
            }
            else if (controller.steerInput > 0) // right
            {
                if (onSpotTurn)
                {
                    float speed = ScrollSpeed * Time.deltaTime * OnSpotTurnSpeed;
                    leftOffset -= speed;
                    rightOffset += speed;
                    RotateWheels(LeftWheels, 1, speed);
                    RotateWheels(RightWheels, -1, speed);
                }
                else
                {
                    float delta = Mathf.InverseLerp(0, controller.maxSpeedForward, controller.speed);
                    float speed = ScrollSpeed * Time.deltaTime * delta;
                    leftOffset -= speed;
                    rightOffset -= speed * CompensationSpeed;

                    RotateWheels(LeftWheels, 1, speed);
                    RotateWheels(RightWheels, 1, speed * CompensationSpeed);
                }
            }
        }
        else if (controller.speed > 0)
        {
            float delta = Mathf.InverseLerp(0, controller.maxSpeedForward, controller.speed);
            float speed = ScrollSpeed * Time.deltaTime * delta;
            leftOffset -= speed;
            RotateWheels(LeftWheels, 1, speed);
            rightOffset -= speed;
            RotateWheels(RightWheels, 1, speed);

        }
        else
        {
            // Reverse scales by maxSpeedReverse, raises the offsets and turns the wheels backward.
            float delta = Mathf.InverseLerp(0, controller.maxSpeedReverse, Mathf.Abs(controller.speed));
            float speed = ScrollSpeed * Time.deltaTime * delta;
            leftOffset += speed;
            RotateWheels(LeftWheels, -1, speed);
            rightOffset += speed;
            RotateWheels(RightWheels, -1, speed);
        }
        
        // Renderer.material gives this renderer its own material instance, so other objects
        // sharing the material do not scroll.
        LeftTrack.material.mainTextureOffset = new Vector2(leftOffset, 0);
        RightTrack.material.mainTextureOffset = new Vector2(rightOffset, 0);
    }

    void RotateWheels(Transform[] list, float direction, float speed)
    {
        if (list == null) return;

        for (int i = 0; i < list.Length; i++)
        {
            // Degrees per call are speed × direction × RotationSpeed: speed 0.01 with
            // RotationSpeed 700 turns 7 degrees about local x.
            list[i].Rotate(new Vector3(speed * direction * RotationSpeed, 0, 0), Space.Self);
        }
    }
}
