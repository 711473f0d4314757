/*
 * Holds per-ship visual references such as the camera point, renderers and track settings. On
 * Start it reports the ship's size to the root Ship, then keeps any child Animator playing at
 * speed 1.
 */
using System;
using UnityEngine;

public class ShipInfo : MonoBehaviour
{
    #region Properties

    #endregion

    #region Variables

    public Transform CameraPoint;

    public bool HasSpecialRotationPoint;
    public Transform ObjectRotationPoint;

    public Renderer MeshRenderer;
    /// <summary>
    /// This gate for Update is set on Start and cleared if no child Animator exists.
    /// </summary>
    private bool isUpdate = false;

    public TrackEffectsData TrackEffects;

    public Renderer[] Tracks;

    public Renderer[] AdditionalTracks;

    public float TrackScrollSpeed = 5f;

    public float TrackRotationSpeed = 350f;

    /// <summary>
    /// These are track effect dimensions and offsets that other code reads from this component.
    /// </summary>
    [Serializable]
    public class TrackEffectsData
    {
        public float TrackWidth;
        public float TrackOffsetX;
        public float TrackOffsetZ;
    }

    protected Animator _animator;
    #endregion

    #region Unity Lifecycle

    // Use this for initialization
    void Start ()
	{
	    isUpdate = true;
	    Ship ship = transform.root.GetComponent<Ship>();
	    if (ship != null)
	    {
	        // The size is the largest half-extent of the renderer's world bounds. For example,
	        // extents (3, 2, 12) give 12.
	        ship.SetShipSize(Mathf.Max(MeshRenderer.bounds.extents.x, MeshRenderer.bounds.extents.y, MeshRenderer.bounds.extents.z));
	    }
	}

    #endregion

    #region Methods

    /// <summary>
    /// The child Animator is looked up lazily and cached. A failed lookup clears isUpdate, so
    /// Update stops querying it.
    /// </summary>
    public Animator Animator
    {
        get
        {
            if (_animator==null)
            {
                _animator = transform.GetComponentInChildren<Animator>();
            }
            if (_animator == null)
            {
                isUpdate = false;
            }
            return _animator;
        }
    }

    protected virtual void Update()
    {
        if (isUpdate && Animator != null)
        {
            // "AnimSpeed" is reset to 1 every frame, which overrides any other value written to
            // that parameter elsewhere.
            Animator.SetFloat("AnimSpeed", 1f);
        }
        
    }

        #endregion
    }
