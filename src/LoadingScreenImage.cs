/*
 * Shows the next texture from Screens each time the object is enabled, wrapping to the first after
 * the last. Screens must hold at least one texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenImage : MonoBehaviour {

    public Texture[] Screens;
    private int lastIndex = 0;
    RawImage image;

	// Use this for initialization
	void Awake () {
        image = GetComponent<RawImage>();
	}

	void OnEnable () {
        image.texture = Screens[lastIndex];
        lastIndex++;
        // The index is per instance, so separate loading screens each keep their own position in
        // the cycle.
        if (lastIndex == Screens.Length) lastIndex = 0;
	}
}
