/*
 * Deactivates every GameObject in its list each time this component is enabled, not only the first
 * time.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectDisabler : MonoBehaviour 
{
	public List<GameObject> gameObjectsToDisable = new List<GameObject>();
	
	void OnEnable () 
	{
		for(int i =0, count = gameObjectsToDisable.Count; i < count; i++)
		{
			var g = gameObjectsToDisable[i];
			g.SetActive(false);
		}
	}
}
