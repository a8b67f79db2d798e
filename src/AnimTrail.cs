/*
 * Pulses the attached TrailRenderer's start width between 3 and 6 forever: two 0.2-second
 * LeanTween value tweens start each other on completion, and Update copies the tweened width every
 * frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AnimTrail : MonoBehaviour
{

    private float width;

    // Use this for initialization
    void Start()
    {
        inAnim();
    }
    void inAnim()
    {
        LeanTween.value(gameObject, 3, 6, 0.2f).setOnUpdate((float v) => {
            width = v;
        }).setOnComplete(backAnim);
    }

    void backAnim()
    {
        LeanTween.value(gameObject, 6, 3, 0.2f).setOnUpdate((float v) => {
            width = v;
        }).setOnComplete(inAnim);
    }


    void Update()
    {
        GetComponent<TrailRenderer>().startWidth = width;
    }
}
