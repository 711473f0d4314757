/*
 * Sinks a ship after death by rolling it onto a random side, optionally pitching it forward or
 * back, and lowering it every frame. DoDeath calls StartSinking, which randomises the sink
 * parameters and sets startSink. From then on, Update runs SinkSides and CheckShipDepth each
 * frame. Depth is measured against the Ship component on the root (shipRoot). Once the ship is
 * more than 1.2 × ShipSize below its starting height, Complete is called.
 */
using UnityEngine;
using System.Collections;

public class ShipDeath : Death
{
    #region Properties

    [HideInInspector] public bool isSubmerged;

    #endregion

    #region Variables

    private float rotationSpeed = 5.0f;
    private float currentSideBank = 0.0f;
    private float currentForwardBank = 10.0f;
    /// <summary>
    /// The side-bank target is overwritten with -180 or 180 when sinking starts.
    /// </summary>
    private float desiredSideBank = -170.0f;

    private bool rotate = true;

    private Transform Ship;

    private bool startSink;

    public float SinkSpeed = 1.0f;

    /// <summary>
    /// This is the roll angle in degrees past which the ship stops rolling and starts sinking
    /// faster.
    /// </summary>
    private float sinkWhenReachedRotation;

    private float shipYside;
    private float shipYfrontandBack;

    private int SinkOnSide;
    private int SinkForwardsOrBackwards;

    private float sinkSide;
    private float startY;
    private bool complete;

    private Ship shipRoot;

    private float shipSize;

    #endregion

    #region Unity Lifecycle

    // Use this for initialization
    IEnumerator Start ()
	{	
        // The wait of one frame before looking up the root Ship lets other components finish their
        // own Start first. Until it is found, SinkSides and CheckShipDepth return early.
        yield return null;

        if (shipRoot == null)
        {
            shipRoot = transform.root.GetComponent<Ship>();
        }
    }

    // Update is called once per frame
    void Update ()
    {
	    if (startSink)
	    {
	        SinkSides();

            CheckShipDepth();
        }
	}

    #endregion

    #region Methods

    protected override void DoDeath()
    {
        StartSinking();
    }

    public void StartSinking()
    {
        complete = false;

        // startSink is never reset, so repeated calls after the first only clear complete and do
        // not re-randomise.
        if (startSink == false)
        {

            Ship = transform;

            SinkShip();
        }
    }

    private void SinkShip()
    {
        // The integer Random.Range excludes its upper bound, so the side is 1 or 2 and the pitch
        // mode is 0, 1 or 2. Mode 0 means no forward or backward pitch.
        SinkOnSide = Random.Range(1, 3);
        SinkForwardsOrBackwards = Random.Range(0, 3);

        switch (SinkOnSide)
        {
            case 1:

                desiredSideBank = -180f;
                if (SinkForwardsOrBackwards != 0)
                {
                    // The roll threshold is 80 to 109 degrees and the roll speed is 5 to 10
                    // degrees per second. Mode 1 pitches with a negative factor and mode 2 with a
                    // positive one.
                    sinkWhenReachedRotation = Random.Range(80, 110);
                    rotationSpeed = Random.Range(5, 11);

                    if (SinkForwardsOrBackwards == 1)
                        sinkSide = -0.2f;
                    else
                        sinkSide = 0.2f;
                }
                else
                {
                    // Without pitch, the ship rolls further (100 to 129 degrees) and more slowly
                    // (5 to 7 degrees per second) before sinking faster.
                    sinkWhenReachedRotation = Random.Range(100, 130);
                    rotationSpeed = Random.Range(5, 8);
                }

                startSink = true;

                break;

            case 2:

                desiredSideBank = 180f;
                if (SinkForwardsOrBackwards != 0)
                {
                    sinkWhenReachedRotation = Random.Range(80, 110);
                    rotationSpeed = Random.Range(5, 11);

                    if (SinkForwardsOrBackwards == 1)
                        sinkSide = -0.2f;
                    else
                        sinkSide = 0.2f;
                }
                else
                {
                    sinkWhenReachedRotation = Random.Range(100, 130);
                    rotationSpeed = Random.Range(5, 8);
                }

                startSink = true;
                break;
        }

        // The starting height is recorded so CheckShipDepth can measure how far the ship has sunk.
        startY = Ship.position.y;
    }

    private void SinkSides()
    {
        if (Ship == null || shipRoot == null)
        {
            return;
        }

        float sinkSideFactor = 0.0f;
        float currentAngle = Ship.localEulerAngles.z;
        // The Z euler angle is mapped from 0–360 into -180–180. For example, 350 becomes -10, so
        // side 1 can be tested against negative thresholds.
        currentAngle = (currentAngle <= 180f) ? currentAngle : currentAngle - 360f;
        if (rotate)
        {
            if (SinkOnSide == 1 && desiredSideBank!=currentSideBank)
            {
                currentSideBank = Mathf.MoveTowards(currentSideBank, desiredSideBank, Time.deltaTime * rotationSpeed);
            }
            if (SinkOnSide == 2 && desiredSideBank != currentSideBank)
            {
                currentSideBank = Mathf.MoveTowards(currentSideBank, desiredSideBank, Time.deltaTime * rotationSpeed);
            }
        }

        if (SinkForwardsOrBackwards != 0)
        {
            // The pitch step per frame depends on rollSpeed. For example, sinkSide 0.2 and
            // rotationSpeed 10 give 0.2 degrees/s × 10 (currentForwardBank) = 2 degrees per second
            // of X rotation.
            sinkSideFactor = sinkSide * rotationSpeed / 10f * Time.deltaTime;
            shipYfrontandBack = Time.deltaTime * SinkSpeed / 5;
        }

        // Side 1 rolls negative and side 2 rolls positive. Past the threshold, rolling stops and
        // the bank angle is held.
        if (SinkOnSide == 1 && currentAngle < -sinkWhenReachedRotation && currentAngle < 0f ||
            SinkOnSide == 2 && currentAngle > sinkWhenReachedRotation)
        {
            rotate = false;
            // After the threshold, the sink rate scales with ship size. For example, size 40 sinks
            // at 2 × SinkSpeed per second instead of SinkSpeed/20, and the pitch factor grows from
            // 0.2 to 0.3.
            shipYside = Time.deltaTime * SinkSpeed * (shipRoot.ShipSize / 20);

            if (SinkForwardsOrBackwards == 1)
                sinkSide = -0.3f;
            else if (SinkForwardsOrBackwards == 2)
                sinkSide = 0.3f;
        }
        else
        {
            shipYside = Time.deltaTime * SinkSpeed / 20;
        }

        Ship.position = new Vector3(Ship.position.x,
            Ship.position.y - (shipYside) - shipYfrontandBack, Ship.position.z);
        
        // Z is set directly to the eased bank rather than accumulated, while X accumulates the
        // pitch each frame.
        Ship.localEulerAngles =
                new Vector3(transform.localEulerAngles.x - sinkSideFactor * currentForwardBank,
            transform.localEulerAngles.y,
            currentSideBank);
    }

    private void CheckShipDepth()
    {
        if(Ship == null || shipRoot == null)
        {
            return;
        }

        shipSize = shipRoot.ShipSize;
        if (shipSize == 0f)
        {
            // A size of 0 means no size was reported, and 100 is used instead.
            shipSize = 100f;
        }

        if (!isSubmerged)
            if (Ship.position.y < (startY + (-shipSize + (-shipSize / 5))))
            {
                isSubmerged = true;
                Complete();
            }
    }

    #endregion
}
