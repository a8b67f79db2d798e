/*
 * Runs a power gauge: the bolt child ping-pongs between -range and range with eased tweens lasting
 * baseSpeed times the global PowerGaugeSpeed, until stopGauge cancels the tween and scores the
 * stop point.
 */
using UnityEngine;

public class PowerGame : MonoBehaviour {

	private float speed;
	public float range = 275, baseSpeed = 0.7f;
	private PlayMakerFSM gameManager;
	private Transform lightningbolt;

	// Use this for initialization
	void Start () {
		gameManager = GameObject.Find ("GameManager").GetComponent<PlayMakerFSM>();
		lightningbolt = transform.Find ("lightningbolt");
		animRight ();
		speed = baseSpeed * PlayMakerGlobals.Instance.Variables.GetFsmFloat ("PowerGaugeSpeed").Value;
	}

	void OnEnable(){
		speed = baseSpeed * PlayMakerGlobals.Instance.Variables.GetFsmFloat ("PowerGaugeSpeed").Value;
	}

	void animRight(){
		LeanTween.moveLocalX (lightningbolt.gameObject, range, speed).setOnComplete(animLeft).setEaseInOutQuad();
	}

	void animLeft(){
		LeanTween.moveLocalX (lightningbolt.gameObject, -range, speed).setOnComplete (animRight).setEaseInOutQuad();
	}

	public float stopGauge(){
		LeanTween.cancel (lightningbolt.gameObject);
		// Power is 1 at the centre and 0 at either end, then squared and mapped into 0.5..1;
		// stopping at x = 137.5 with range 275 gives 0.5, then 0.25, then 0.625.
		float power = Mathf.Clamp(1-Mathf.Abs(lightningbolt.transform.localPosition.x/range),0,1);
		power = LeanTween.easeInQuad(0,1,power) * 0.5f + 0.5f;
		return power;
	}

}
