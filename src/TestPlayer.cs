using UnityEngine;

public class TestPlayer : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Registers this transform as the player when the scene starts.
		EventManager.RegisterPlayer(transform);
	}
}
