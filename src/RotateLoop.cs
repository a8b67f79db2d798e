using UnityEngine;

public class RotateLoop : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Five degrees per frame, so the spin rate follows the frame rate.
		transform.Rotate (0, 0,-5);
	}
}
