/*
 * Raises the y of the game's speed vector while a pointer is held on this object. OnEnable
 * captures FinnGame's speed and its start value. Each frame currentY eases 10% toward the target,
 * which is 30 while pressed and -7 otherwise, and is added to the start y; going from 0 toward 30
 * it reads 3, then 5.7. Disabling sets the y speed to 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlaneControllerScript : BGBehaviour ,IPointerDownHandler,IPointerUpHandler
{

	private HutongGames.PlayMaker.FsmVector2 currentSpeed;
	private Vector2 startCurrentSpeed;
	private FinnGame finnGame;
	private float tgtY,currentY;
	private bool dragging;
	private float coolDown=0.3f;
	private float lastClick=-10000;

	void Start ()
	{
		dragging=false;
	}

	void OnEnable ()
	{
		currentSpeed = FindObjectOfType<FinnGame> ().currentSpeed;
		finnGame = FindObjectOfType<FinnGame> ();
		startCurrentSpeed = currentSpeed.Value;
		dragging=false;
		currentY=0;
		tgtY=-7;
	}

	void OnDisable ()
	{
		resetSpeed ();
	}



	void Update ()
	{
		currentY +=(tgtY-currentY) * 0.1f;
		currentSpeed.Value = new Vector2 (startCurrentSpeed.x, startCurrentSpeed.y + currentY);
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		tgtY=30;
	}

	

	public void OnPointerUp (PointerEventData eventData)
	{
		tgtY=-7;
	}

	void resetSpeed ()
	{
		currentSpeed.Value = new Vector2 (startCurrentSpeed.x, 0);
	}
}
