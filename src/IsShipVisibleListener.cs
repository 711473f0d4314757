/*
 * Swaps the ship shown under this object between a full ship prefab and a placeholder, driven by
 * visibility events from an IsShipVisible component on whichever ship is currently spawned.
 * SetShipPrefabs stores both prefabs and a layer callback, then spawns the first ship; with
 * VisibilityState at its default false, that first ship is the placeholder. Each swap returns the
 * old ship through EventManager.ShipRecycle, requests a new one from EventManager.RequestEnemy,
 * and subscribes to the single event that would flip the state back. When the root's Health
 * reports death, further visibility changes are ignored.
 */
using UnityEngine;

public class IsShipVisibleListener : MonoBehaviour {

    private Transform Currentship;
    private IsShipVisible shipVisibility;
	private GameObject shipPrefab;
    private GameObject placeholderPrefab;
	/// <summary>
	/// Cleared by the root Health's OnDeath; once false, SetVisibility ignores every event, so
	/// whichever ship is shown stays.
	/// </summary>
	private bool isAlive = true;
	protected Database.Ship shipData; 
    private Transform destroyedShip;

	[HideInInspector]
    public bool VisibilityState;

    /// <summary>
    /// Supplied by SetShipPrefabs and invoked with this listener's own gameObject, not the spawned
    /// ship, after each swap that finds an IsShipVisible.
    /// </summary>
    System.Action<GameObject> setLayer;


    void Start() {
		// Requires a Health component on the root of this hierarchy.
		transform.root.GetComponent<Health>().OnDeath += isShipDead;
    }

    void OnDisable() {
        // shipVisibility belongs to the most recently spawned ship, so only its handlers are
        // detached.
        if (shipVisibility != null) {
            shipVisibility.BecameInVisible -= IsInvisible;
            shipVisibility.BecameVisible -= IsVisible;
        }
    }

	public void Recycle(){
		ResetShip ();
		EventManager.ShipRecycle (Currentship);
	}

    /// <summary>
    /// Only one handler is attached at a time, but VisibilityState may already hold the new state,
    /// so both are removed here.
    /// </summary>
    void ResetShip() {

		if (shipVisibility == null) {
			return;
		}
        shipVisibility.BecameInVisible -= IsInvisible;
        shipVisibility.BecameVisible -= IsVisible;
	}

    void ToggleVisibility () {
		// Unity's overloaded equality makes a destroyed component compare equal to null; in that
		// case the handlers are detached and nothing is spawned.
		if (this == null) {
			shipVisibility.BecameInVisible -= IsInvisible;
			shipVisibility.BecameVisible -= IsVisible;
			return;
		}
        // The previous ship is recycled before the new one is requested.
        if (Currentship != null) {
            ResetShip ();    
            EventManager.ShipRecycle (Currentship);
        }

		GameObject ship = null;
        if (VisibilityState) {
			ship = EventManager.RequestEnemy(shipPrefab);
        } else {
            ship = EventManager.RequestEnemy(placeholderPrefab);
        }

        // If no ship is returned, nothing is parented or subscribed.
        if (ship != null) {
            ship.transform.SetParent (transform);
            ship.transform.localPosition = Vector3.zero;

            ship.transform.localEulerAngles = Vector3.zero;
            Currentship = ship.transform;

            shipVisibility = ship.GetComponentInChildren<IsShipVisible>();
            // Without an IsShipVisible on the new ship, no handler is attached and setLayer is not
            // called, so this ship never triggers another swap.
            if (shipVisibility == null) {
                return;
            }

            if (setLayer != null) {
                setLayer(gameObject);
            }

            // A shown full ship waits to become invisible, and a placeholder waits to become
            // visible.
            if (VisibilityState) {
                shipVisibility.BecameInVisible += IsInvisible;
            } else {
                shipVisibility.BecameVisible += IsVisible;
            }
        }
    }


    public void IsVisible() {
        SetVisibility(true);
    }

    public void IsInvisible() {
        SetVisibility(false);
    }

    /// <summary>
    /// Repeated events with the same state are ignored. For example, with VisibilityState false,
    /// IsVisible sets it to true and spawns shipPrefab, and a second IsVisible does nothing.
    /// </summary>
    public void SetVisibility(bool state) {
        if (isAlive && VisibilityState != state) {
            VisibilityState = state;
            ToggleVisibility();
        }
    }
    
    public void SetShipPrefabs(GameObject ship, GameObject placeholder, System.Action<GameObject> action) {
        shipPrefab = ship;
        placeholderPrefab = placeholder;
        setLayer = action;
        ToggleVisibility();
    }

    private void isShipDead() {
        isAlive = false;
    }
}
