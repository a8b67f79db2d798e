/*
 * Sends its scroll values to the ParallaxPlan components on itself and its active children, at
 * start and after Inspector edits.
 */
using UnityEngine;

public class ParallaxContainer : BGBehaviour {


    public float scrollX = 0;
    public float scrollY = 0;
	// Use this for initialization
	void Start () {
        updateParallax();
	}
	
	void OnValidate()
    {
        Invoke("updateParallax", 0f);
    }
    public void updateParallax()
    {
        ParallaxPlan[] ps = transform.GetComponentsInChildren<ParallaxPlan>();
        foreach (ParallaxPlan p in ps)
        {
            // Values are multiplied by 100, so a scrollX of 0.5 is passed as 50.
            p.updateParallax(scrollX*100, scrollY*100);
        }
    }
}
