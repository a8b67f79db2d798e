/*
 * Snapshots a GameObject's local position, rotation and scale and its world position, with an
 * optional payload; CreateComponent adds or reuses the component, and reset re-captures the
 * current transform later.
 */
using UnityEngine;

/// <summary>
/// store initial dimensions of a gameobject
/// retrieve property by searching for component in parent
/// </summary>

public class InitialProperties : MonoBehaviour
{
	public Vector3 initialScale;
	public Vector3 initialPosition;
	public Quaternion initialRotation;
	public Vector3 initialGlobalPosition;
	public System.Object infos;

	public InitialProperties()
	{

	}


	public static InitialProperties CreateComponent(GameObject whereGO, System.Object _infos = null)
	{
		InitialProperties initProps;
		// A repeat call reuses the existing component and overwrites every stored value including
		// infos, so a null payload clears any earlier one.
		if (whereGO.GetComponent<InitialProperties>() == null)
		{
			initProps = whereGO.AddComponent<InitialProperties>();
		}
		else
		{
			initProps = whereGO.GetComponent<InitialProperties>();
		}
		initProps.initialPosition = whereGO.transform.localPosition;
		initProps.initialRotation = whereGO.transform.localRotation;
		initProps.initialScale = whereGO.transform.localScale;
		initProps.initialGlobalPosition = whereGO.transform.position;
		initProps.infos = _infos;
		return initProps;
	}

	/// <summary>
	/// Unlike CreateComponent, leaves infos unchanged.
	/// </summary>
	public void reset()
	{
		initialPosition = transform.localPosition;
		initialRotation = transform.localRotation;
		initialScale = transform.localScale;
		initialGlobalPosition = transform.position;
	}

}
