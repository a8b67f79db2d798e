/*
 * Holds notification text, a picture string and a fromFSM flag, all hidden from the Inspector.
 */
using UnityEngine;

public class NotifData : MonoBehaviour {
    [HideInInspector]
    public string notifText;
    [HideInInspector]
    public string notifPicture;
    [HideInInspector]
    public bool fromFSM;
}
