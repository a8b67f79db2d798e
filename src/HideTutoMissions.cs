/*
 * A press on this object logs, posts "hideTutoMissions", then disables the component so later
 * presses are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class HideTutoMissions : BGBehaviour, IPointerDownHandler {
    void Start () {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        trace("hidetutomissions");
        NotificationCenter.DefaultCenter.PostNotification(this, "hideTutoMissions");
        this.enabled = false;
    }
}
