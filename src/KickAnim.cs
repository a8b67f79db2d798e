/*
 * Sends KICK_ASS to the PlayMaker FSM on the object named GameManager.
 */
using UnityEngine;

public class KickAnim : MonoBehaviour {

	public void OnKick () {
        GameObject.Find("GameManager").GetComponent<PlayMakerFSM>().Fsm.Event("KICK_ASS");
	}
	public void OnEnd()
    {
    }
}
