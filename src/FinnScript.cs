/*
 * Tells each object entering this 2D trigger to run OnTriggered, if it has one.
 */
using UnityEngine;

public class FinnScript : BGBehaviour {
	void Start () {
		
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
			other.SendMessage("OnTriggered", SendMessageOptions.DontRequireReceiver);
	}
}
