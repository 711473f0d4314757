/*
 * Culls objects on one or two named layers beyond Range on this camera. Layers left at 0 use the
 * camera's far clip plane.
 */
using UnityEngine;

public class LayerDistance : MonoBehaviour {

	public string Layer;
    public string Layer2;
	public float Range = 30f;
	// Use this for initialization
	void Start() {
		Camera c = GetComponent<Camera>();
		float[] distances = new float[32];
		// Layer must name a defined layer, because its index is used directly.
		distances[LayerMask.NameToLayer(Layer)] = Range;
	    if (!string.IsNullOrEmpty(Layer2))
	    {
            distances[LayerMask.NameToLayer(Layer2)] = Range;
        }
		c.layerCullDistances = distances;
	}
	
}
