/*
 * Relays Unity's renderer visibility callbacks as events, raising each one only when it has
 * subscribers.
 */
using UnityEngine;

public class IsShipVisible : MonoBehaviour 
{
    public event EventManager.Event BecameVisible;
    public event EventManager.Event BecameInVisible;

    public void OnBecameVisible() 
    {
        if(BecameVisible!= null)
            BecameVisible();
    }

    public void OnBecameInvisible() 
    {
        if (BecameInVisible != null)
            BecameInVisible();
    }
}
