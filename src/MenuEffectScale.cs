/*
 * Empty component; its Start and Update do nothing.
 */
using UnityEngine;

public class MenuEffectScale : MonoBehaviour {

	void Start () {
    }
	
	void Update () {
    }
}
