/*
 * Turns drags on a UI panel into a decaying two-axis force broadcast as acceleration. Each drag
 * adds the pointer delta scaled by frame time and Multiplier. Each frame the force is multiplied
 * by Drag and sent through EventManager, so it fades after the finger stops. Press and release
 * invoke the inspector events, and the locked target from EventManager is stored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler 
{
    private Vector2 origin;
    private Vector2 force = new Vector2();
    private Vector2 forceBuffer = new Vector2();
    private Vector2 dragbuffer = new Vector2();
    public UnityEngine.Events.UnityEvent OnTouch, OnRelease;
    private Transform target;

    public float Drag = .98f;
    public float Multiplier = 1f;

    void OnEnable()
    {
        EventManager.OnTargetLocked += EventManager_OnTargetLocked;
        
    }

    void OnDisable()
    {
        EventManager.OnTargetLocked -= EventManager_OnTargetLocked;

    }
    void EventManager_OnTargetLocked(Transform item)
    {
        if (item)
        {
            target = item;
        }
        else
        {
            target = null;
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        // Dividing out nothing here: the delta is in screen pixels, so faster swipes add
        // proportionally more force.
        force += (eventData.delta * Time.deltaTime * Multiplier);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        
        origin = eventData.position;
        if (OnTouch != null)
        {
            OnTouch.Invoke();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnRelease != null)
        {
            OnRelease.Invoke();
        }
    }

	// Update is called once per frame
	void Update () 
	{
        // With Drag 0.98 the force halves in about 34 frames; a Drag of 1 or more would never let
        // it fade.
        force *= Drag;
        EventManager.UpdateXAcceleration(force.x);
        EventManager.UpdateYAcceleration(force.y);

    }
}
