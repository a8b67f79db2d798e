/*
 * Records a snapshot of a GameObject's local position, rotation and scale and its world position,
 * plus an optional payload, reusing an existing component so each object holds one snapshot.
 */
using UnityEngine;

/// <summary>
/// store the destination dimensions of a gameobject
/// </summary>

public class DestinationProperties : MonoBehaviour
{
	public Vector3 initialScale;
	public Vector3 initialPosition;
	public Vector3 initialGlobalPosition;
	public Quaternion initialRotation;
	public System.Object infos;

	public DestinationProperties()
	{

	}


	public static DestinationProperties CreateComponent(GameObject whereGO, System.Object _infos = null)
	{
		DestinationProperties initProps;
		// Calling again on the same object overwrites the earlier snapshot and replaces infos,
		// even with null.
		if (whereGO.GetComponent<DestinationProperties>() == null)
		{
			initProps = whereGO.AddComponent<DestinationProperties>();
		}
		else
		{
			initProps = whereGO.GetComponent<DestinationProperties>();
		}
		initProps.initialPosition = whereGO.transform.localPosition;
		initProps.initialRotation = whereGO.transform.localRotation;
		initProps.initialScale = whereGO.transform.localScale;
		initProps.initialGlobalPosition = whereGO.transform.position;
		initProps.infos = _infos;
		return initProps;
	}


}
