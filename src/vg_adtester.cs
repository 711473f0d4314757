/*
 * Exposes a Start and six public ad-display methods, each with an empty body.
 */
using UnityEngine;

public class vg_adtester : MonoBehaviour {

	void Start () {
	}
	public void showad(){
	}
	public void showadmob(){
	}
	public void showunity(){
	}
	public void showownad(){
	}
	public void showpagead(){
	}
	public void showfbad(){
	}
}
