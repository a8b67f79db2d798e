/*
 * Lays out one parallax layer of repeating background tiles. Awake gives each child tile an object
 * pool. Each updateParallax call moves the layer and fills every tileWidth slot that overlaps the
 * widened camera view with a pooled tile. It announces newly taken tiles with NEW_TILE and returns
 * any child tile it did not place to its pool.
 */
using UnityEngine;
using System.Collections;
using System;

public class ParallaxPlan : BGBehaviour {

	public TilesSet[] tileSetArray;
	[HideInInspector]
	public float startY;
	
	public static string NEW_TILE = "NEW_TILE";

	private ParallaxContainer container;

	public float parallaxRatio = 1;
	public float parallaxRatioY = 1;

	[Range(10, 10000)]
	public float tileWidth = 300;

	void Awake () {

		ParallaxTile[] tileArray = transform.GetComponentsInChildren<ParallaxTile>();
		if (tileArray.Length > 0) {
			for (int i = tileArray.Length - 1; i >= 0; i--) {
				// Tiles marked single get a pool of one instance and the others get seven; every
				// pooled copy gets the same pool reference so it can be returned later.
				int totalInstance = 7;
				if (tileArray [i].single) {
					totalInstance = 1;
				}


				ObjectPool pool = new ObjectPool (tileArray [i].gameObject, totalInstance, transform);
				tileArray [i].pool = pool;
				for (int j = 0; j < pool.pool.Count; j++) {
					pool.pool [j].GetComponent<ParallaxTile> ().pool = pool;
				}
			}
		}

		startY = transform.localPosition.y;

		container = GetComponentInParent<ParallaxContainer>();
	}

	public void updateParallax (float scrollX, float scrollY) {

		// The offset works out to scroll * (1 - ratio): with parallaxRatio 0.5 and scrollX 100 the
		// layer sits at x = 50, and ratio 1 keeps it at 0.
		transform.localPosition = new Vector3 (-scrollX * parallaxRatio + scrollX, startY - scrollY * parallaxRatioY + scrollY, transform.localPosition.z);

		Rect rect = getCameraRectInPlan (gameObject);
		// Widens the view by 0.8 of its height and shifts it left by 0.4, leaving a margin of 0.4
		// height on each side.
		rect.width += rect.height * 0.8f;
		rect.x -= rect.height * 0.4f;

		if (tileSetArray.Length == 0) {
			return;
		}
		
		ParallaxTile[] tileArray = transform.GetComponentsInChildren<ParallaxTile>();

		for (int i = 0; i < tileArray.Length; i++) {
			tileArray [i].isOnScreen = false;
		}
		
		for (int i = 0; i < tileSetArray.Length; i++) {
			TilesSet set = tileSetArray [i];
			float min = set.position;
			float max = set.end;
			ParallaxTile t = set.tile.GetComponent<ParallaxTile>();

			int imin = (int) Mathf.Floor(rect.x/tileWidth);
			int imax = (int) Mathf.Floor(rect.xMax/tileWidth);

			// Set bounds are scaled by 100 and turned into slot indices, and the last slot is
			// dropped when max differs from min; e.g. position 0, end 9 and tileWidth 300 give
			// slots 0 to 2.
			min = Mathf.Floor(min*100/tileWidth);
			max = Mathf.Floor(max*100/tileWidth);
			if (max!=min) max -= 1;

			if(max >= imin && min <= imax){
				if(min > imin){
					imin = (int) min;
				}
				if(max < imax){
					imax = (int) max;
				}

				for(int j=imin; j<=imax; j++){
					ParallaxTile tile = getTileWithIndex( j, t.pool, tileArray );
					if (tile != null) {
					
						tile.isOnScreen = true;
						tile.transform.localPosition = new Vector3 (j*tileWidth, tile.transform.localPosition.y, 0);
					}
				}
			}
		}

		for (int i = 0; i < tileArray.Length; i++) {
			if(!tileArray[i].isOnScreen && tileArray[i].pool != null){
				tileArray[i].pool.ReturnInstance(tileArray[i].gameObject);
			}
		}
	}

	private ParallaxTile getTileWithIndex(int index, ObjectPool p, ParallaxTile[] tileArray){
	
		ParallaxTile foundTile = null;
		
		for (int i = 0; i < tileArray.Length; i++) {
			if( tileArray[i].index == index && tileArray[i].pool != null && p.prefab == tileArray[i].pool.prefab){
			
				return tileArray[i];
			}
		}
		
		if(foundTile == null && p!=null){
			foundTile = p.GetInstance().GetComponent<ParallaxTile>();
			foundTile.index = index;
			foundTile.pool = p;

			Hashtable ht = new Hashtable();
			ht["tile"] = foundTile;
			NotificationCenter.DefaultCenter.PostNotification(this, NEW_TILE, ht);
		}
		
		
		return foundTile;
	}

}

[Serializable]
public class TilesSet{
	public ParallaxTile tile;
	[HideInInspector]
	public GameObject pool;

	public float position = -1000000;
	public float end = 100000;
}
