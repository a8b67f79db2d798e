/*
 * A press on this object posts "hideTutoPlane", then disables the component so later presses are
 * ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class HideTutoPlane : BGBehaviour, IPointerDownHandler {
    void Start () {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        NotificationCenter.DefaultCenter.PostNotification(this, "hideTutoPlane");
        this.enabled = false;
    }
}
