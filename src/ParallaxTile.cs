/*
 * Holds the pool, slot index and visibility flag that ParallaxPlan uses to reuse tiles.
 */
using UnityEngine;

public class ParallaxTile : MonoBehaviour {

	[HideInInspector]
	public ObjectPool pool;
	[HideInInspector]
	public bool isOnScreen;
	[HideInInspector]
	public int index= -1000000;
	public bool single = false;

}
