/*
 * Forwards a UI fire-button press to EventManager's fire input.
 */
using UnityEngine;

public class TempFireButtonFix : MonoBehaviour 
{
	public void OnFireButton()
	{
		EventManager.FireInput();
	}
}
