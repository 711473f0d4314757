/*
 * Scrolls the tank-track texture in proportion to how far the object moved on the ground plane
 * each frame. The main and bump textures share the same V offset.
 */
using UnityEngine;
using System;

[Serializable]
public class Scroll_tank_tracks : MonoBehaviour {

	public float scrollSpeed = 18;
	private float offset;

	private Vector2 oldPosition = new Vector2(0f,0f);
	private Vector2 newPosition;
	private float distance;
	

	public virtual void  Update (){

		newPosition = new Vector2(transform.position.x, transform.position.z);
		// Distance is measured in XZ only, so vertical motion does not move the tracks.
		distance = Vector2.Distance( oldPosition, newPosition);
		oldPosition = newPosition;
		// Wrapping at 10 keeps the offset small while still repeating the texture.
		offset = (offset + distance * scrollSpeed * Time.deltaTime) % 10f;
		// Accessing .material gives this renderer its own material instance.
		GetComponent<Renderer>().material.SetTextureOffset ("_MainTex", new Vector2(0f,offset));
		GetComponent<Renderer>().material.SetTextureOffset ("_BumpMap", new Vector2(0f,offset));

	}

	public virtual void  Main (){}
}
